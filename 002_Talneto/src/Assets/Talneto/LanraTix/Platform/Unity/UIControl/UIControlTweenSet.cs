/*
 * Staggers the fades of a list of UIControlTween elements. FadeIn and FadeOut start the coroutine
 * of control i with a delay of i * TweenInterval, so with an interval of 0.2 three controls start
 * at 0, 0.2 and 0.4 s. Update then moves the set's own TweenState to Active or Inactive once every
 * control has reached that state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.UIControl
{
    public class UIControlTweenSet : MonoBehaviour
    {

        /// <summary>
        /// Unity does not serialize this property, so Controls must be filled from code, and before
        /// Start if FadeTime is to be copied onto the controls.
        /// </summary>
        public List<UIControlTween> Controls { get; set; } = new List<UIControlTween>();
        public float TweenInterval = .2f;
        public bool SetFadeInTimeOnControls = true;
        public float FadeTime = .2f;
        public TweenState TweenState { get; private set; }
        // Use this for initialization
	    public void Start()
        {
            // FadeTime is pushed to the controls only once, at Start, so controls added later keep
            // their own FadeTime.
            if (SetFadeInTimeOnControls)
            {
                foreach (var uiTween in Controls)
                {
                    uiTween.FadeTime = FadeTime;
                }
            }
        }

        // Update is called once per frame
        public void Update ()
        {
            if (TweenState == TweenState.FadingIn)
            {
                bool done = true;
                foreach (var uiTween in Controls)
                {
                    // A single control that has not reached the target state keeps done false.
                    // With an empty list, done stays true and the set finishes on its first
                    // Update.
                    done &= (uiTween.TweenState == TweenState.Active);
                }

                if (done)
                {
                    TweenState = TweenState.Active;
                }
            }
            else if (TweenState == TweenState.FadingOut)
            {
                bool done = true;
                foreach (var uiTween in Controls)
                {
                    done &= (uiTween.TweenState == TweenState.Inactive);
                }

                if (done)
                {
                    TweenState = TweenState.Inactive;
                }
            }
            else
            {
                // The set disables itself when idle. The control coroutines keep running because
                // disabling a component does not stop its coroutines.
                enabled = false;
            }
	    }

        public IEnumerator FadeIn()
        {
            // Repeated requests while fading in or already active are ignored. The caller has to
            // run this method with StartCoroutine for any of it to happen.
            if (TweenState == TweenState.FadingIn || TweenState == TweenState.Active)
                yield break;
            enabled = true;
            TweenState = TweenState.FadingIn;
            for (int i = 0; i < Controls.Count; ++i)
            {
                // The control coroutines run on this set, so deactivating the set's GameObject
                // stops any control fade that has not started yet.
                StartCoroutine(Controls[i].FadeIn(i*TweenInterval));
            }
        }
        public IEnumerator FadeOut()
        {
            if (TweenState == TweenState.FadingOut || TweenState == TweenState.Inactive)
                yield break;
            enabled = true;
            TweenState = TweenState.FadingOut;
            for (int i = 0; i < Controls.Count; ++i)
            {
                StartCoroutine(Controls[i].FadeOut(i * TweenInterval));
            }
        }
    }
}
