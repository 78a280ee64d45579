/*
 * Maps a normalised time in [0,1] onto evenly spaced steps, where the given number of step points
 * bounds steps-1 intervals.
 */
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.UIControl.Tools
{
    public static class TimeAnimationUtil
    {
        public static int GetStepIndex(float normalizedTime, int steps)
        {
            return Mathf.FloorToInt(normalizedTime * (steps - 1f));
        }

        public static float GetStepIndexUnfloored(float normalizedTime, int steps)
        {
            return (normalizedTime * (steps - 1f));
        }

        public static float GetStepSize(int steps)
        {
            return 1 / (steps - 1f);
        }

        /// <summary>
        /// Example: steps 5 and time 0.6 give size 0.25, index floor(2.4)=2, bounds 0.5 and 0.75,
        /// and result 0.4; time 1 gives index 4 and result 0.
        /// </summary>
        public static float GetNormalizedTimeInStep(float normalizedTime, int steps)
        {
            float stepSize = GetStepSize(steps);
            int index = GetStepIndex(normalizedTime, steps);

            var lowerStepBound = stepSize * index;
            var upperStepBound = stepSize * (index + 1);

            return Mathf.InverseLerp(lowerStepBound, upperStepBound, normalizedTime);
        }
    }
}
