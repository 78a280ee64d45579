/*
 * Maps application types to tip arrays; GetTips returns the first matching set's tips, and falls
 * back to DefaultTips when no set matches or the matching set's array is null.
 */
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using System;
using System.Linq;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.ProjectLoading
{
    [Serializable]
    public class Tips
    {
        public ApplicationType SuitableApplicationType;
        public Tip[] TipCollection;
    }

    public class TipCollection : ScriptableObject
    {
        public Tips[] TipsCollection;
        public Tip[] DefaultTips;
        public Tip[] GetTips(ApplicationType applicationType)
        {
            Tips tipsCollection = TipsCollection.FirstOrDefault(tips => tips.SuitableApplicationType == applicationType);
            return tipsCollection?.TipCollection ?? DefaultTips;
        }
    }
}
