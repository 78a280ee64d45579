/*
 * Chooses between portrait and landscape UI layout and announces the choice through OnLayout. With
 * UseAspect set, the choice comes from Screen.height / Screen.width compared with Ratio; otherwise
 * it comes from Screen.orientation. The choice is made again on enable, on start, and whenever
 * this RectTransform or any listed RectTransformChangeSignal reports a size change. While
 * LockLayout is set, each size change sends LockedLayoutState again and queues an evaluation,
 * which Update runs once the lock is cleared.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Talneto.LanraTix.Apps.GeologyApp.AR.UI
{
    public class LayoutSignal : UIBehaviour
    {
        public enum Layout
        {
            Portrait,
            Landscape
        }

        [RootMotion.InspectorComment("Triggered when layout changes between portrait and landscape.")]
        public UnityEvent<Layout> OnLayout;
        [RootMotion.InspectorComment("Current ratio (readonly).")]
        [ReadOnly]
        public float m_activeScreen;
        [RootMotion.InspectorComment("Lock the layout to stop swapping during animations etc.")]
        public bool LockLayout;
        public Layout LockedLayoutState;
        [RootMotion.InspectorComment("Use aspect ratio to determine if landscape or portrait should be used (instead of phone orientation)")]
        public bool UseAspect = true;
        [RootMotion.InspectorComment("The ratio of height / width. Once this is passed portrait mode will be activated.")]
        public float Ratio = 1.75f;

        /// <summary>
        /// Set when a size change arrives while the layout is locked.
        /// </summary>
        private bool m_changeQueued;

        public RectTransformChangeSignal[] layoutEventProviders;

        public void Start()
        {
            base.Start();
            EvaluateLayout();
            foreach(var provider in layoutEventProviders)
            {
                if (provider == null) continue;
                // External signals reuse the same handler, so a change from any provider is
                // treated like a change to this component's own RectTransform.
                provider.RectTransformChanged += OnRectTransformDimensionsChange;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            EvaluateLayout();
        }

        public void Update()
        {
            // While the layout is locked, a queued change waits. The first Update after unlocking
            // evaluates it and clears the flag.
            if (LockLayout) return;
            if (m_changeQueued)
            {
                EvaluateLayout();
                m_changeQueued = false;
            }
        }

        [Button("update active screen size")]
        protected void CalculateScreenSize()
        {
            // Both casts are needed. Integer division would turn 1920/1080 into 1, which would
            // make most portrait phones read as Landscape.
            m_activeScreen = (float)Screen.height / (float)Screen.width;
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            CalculateScreenSize();
            if (LockLayout)
            {
                // The locked layout is sent again so listeners that rebuild on resize still show
                // it. The real layout is worked out later by Update.
                m_changeQueued = true;
                OnLayout?.Invoke(LockedLayoutState);
                return;
            }
            EvaluateLayout();
        }

        private void EvaluateLayout()
        {
            if (UseAspect)
            {
                TriggerAspectChange();
                return;
            }
            // Only LandscapeLeft and LandscapeRight count as landscape. Any other orientation
            // value falls through to Portrait.
            if (Screen.orientation == ScreenOrientation.LandscapeLeft ||
                Screen.orientation == ScreenOrientation.LandscapeRight)
                OnLayout?.Invoke(Layout.Landscape);
            else
                OnLayout?.Invoke(Layout.Portrait);
        }

        private void TriggerAspectChange()
        {
            CalculateScreenSize();
            if (m_activeScreen > Ratio)
                OnLayout?.Invoke(Layout.Portrait);
            else
                OnLayout?.Invoke(Layout.Landscape);
        }
    }
}
