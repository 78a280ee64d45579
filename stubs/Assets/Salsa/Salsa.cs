// Stand-in for CrazyMinnow.SALSA.Salsa (SALSA LipSync): lip-sync settings and visemes; there is no audio analysis.
using System.Collections.Generic;
using UnityEngine;

namespace CrazyMinnow.SALSA
{
    public class Salsa : MonoBehaviour
    {
        public AudioSource audioSrc;
        public QueueProcessor queueProcessor;
        public bool autoAdjustAnalysis;
        public bool autoAdjustMicrophone;
        public float audioUpdateDelay = 0.08f;
        public float loCutoff = 0.015f;
        public float hiCutoff = 0.75f;
        public bool useAdvDyn;
        public float advDynPrimaryBias = 0.5f;
        public bool useAdvDynJitter;
        public float advDynJitterAmount = 0.1f;
        public float advDynJitterProb = 0.2f;
        public float advDynSecondaryMix;
        public List<LipsyncExpression> visemes = new List<LipsyncExpression>();

        // Spreads the viseme triggers evenly between the low and high cutoffs.
        public void DistributeTriggers()
        {
            for (var i = 0; i < visemes.Count; i++)
                visemes[i].trigger = loCutoff + (hiCutoff - loCutoff) * i / Mathf.Max(1, visemes.Count - 1);
        }

        public void UpdateExpressionControllers() { }
    }
}
