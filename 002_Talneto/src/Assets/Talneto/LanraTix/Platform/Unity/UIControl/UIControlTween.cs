/*
 * Fades one element in or out by easing its local scale between FadeOutScale and FadeInScale, and
 * its local position between its starting point and a point offset along its forward axis, over
 * FadeTime. The FadeIn and FadeOut coroutines wait for a delay and then set TweenState. Update
 * advances the fade and disables the component once the fade is finished. Start records both end
 * positions, so it must run before a fade moves the transform.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.UIControl
{
    public class UIControlTween : MonoBehaviour
    {
        //Scales
        public Vector3 FadeInScale = Vector3.one;
        public Vector3 FadeOutScale = Vector3.one;
        /// <summary>
        /// A negative offset puts the faded-out position behind the element along its forward axis.
        /// </summary>
        public float FadeOutOffset = -.3f;
        //Timing
        public float FadeTime = .2f;
		// Use this for initialization
	    public void Start()
	    {
	        m_fadeInPosition = transform.localPosition;
	        // Both end positions are fixed at Start, so later moves of the element are not
	        // reflected in the fade path.
	        m_fadeOutPosition = transform.localPosition + transform.forward * FadeOutOffset;
	    }

	    // Update is called once per frame
	    public void Update ()
        {
            if (TweenState == TweenState.FadingIn)
            {
                m_runTime += Time.deltaTime;
                // With a FadeTime of 0.2 s, 0.1 s after the fade starts t is 0.5, and
                // SmoothStep(0, 1, 0.5) is also 0.5, so the element is halfway.
                float t = m_runTime/FadeTime;
                if (t >= 1)
                {
                    TweenState = TweenState.Active;
                    t = 1;
                }
                t = Mathf.SmoothStep(0, 1, t); 
                transform.localScale = Vector3.Lerp(FadeOutScale, FadeInScale, t);
                transform.localPosition = Vector3.Lerp(m_fadeOutPosition, m_fadeInPosition, t);
            }
            else if (TweenState == TweenState.FadingOut)
            {
                m_runTime += Time.deltaTime;
                float t = m_runTime / FadeTime;
                if (t >= 1)
                {
                    TweenState = TweenState.Inactive;
                    t = 1;
                }
                // Using 1 - t runs the same interpolation backwards, from the faded-in values
                // toward the faded-out values.
                t = Mathf.SmoothStep(0, 1, 1-t); 
                transform.localScale = Vector3.Lerp(FadeOutScale, FadeInScale, t);
                transform.localPosition = Vector3.Lerp(m_fadeOutPosition, m_fadeInPosition, t);
            }
            else
            {
                // When the element is Active or Inactive, the component disables itself to stop
                // per-frame work; FadeIn and FadeOut enable it again.
                enabled = false;
            }
	    }

        public IEnumerator FadeIn(float delay)
        {
            // yield break leaves the coroutine, so the fade does not go ahead.
            if (TweenState == TweenState.FadingIn || TweenState == TweenState.Active || m_waiting == true)
                yield break;
            // While a delay is pending, m_waiting blocks every further FadeIn or FadeOut,
            // including a request in the opposite direction.
            m_waiting = true;
            yield return new WaitForSeconds(delay);
            enabled = true;
            TweenState = TweenState.FadingIn;
            m_waiting = false;
            m_runTime = 0f;
            // The GameObject is activated here so a hidden element can fade in. FadeOut never
            // deactivates it.
            gameObject.SetActive(true);
        }
        public IEnumerator FadeOut(float delay)
        {
            if (TweenState == TweenState.FadingOut || TweenState == TweenState.Inactive || m_waiting == true)
                yield break;
            m_waiting = true;
            yield return new WaitForSeconds(delay);
            enabled = true;
            TweenState = TweenState.FadingOut;
            m_waiting = false;
            m_runTime = 0f;
        }

        private Vector3 m_fadeInPosition;
        private Vector3 m_fadeOutPosition;
        /// <summary>
        /// Are we waiting for our turn
        /// </summary>
        private bool m_waiting;
        public TweenState TweenState { get; private set; }
        /// <summary>
        /// How long have we been fading in
        /// </summary>
        private float m_runTime;

    }
}
