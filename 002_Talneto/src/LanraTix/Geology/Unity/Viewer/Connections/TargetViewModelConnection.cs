/*
 * Keeps a target marker scaled to the wellbore cone size and placed at its view model's Location.
 * Initialize records the starting scale, subscribes to the display service's size event
 * (unsubscribed in OnDestroy) and applies the current size once.
 */
using System.ComponentModel;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
using Talneto.LanraTix.Platform.Unity.Utils;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Viewer.Connections
{
    public class TargetViewModelConnection : ViewModelConnection<TargetViewModel>
    {
        private FixedScale m_fixedScale;
        private Vector3 m_initalScale;

        public override void Initialize()
        {
            base.Initialize();
            m_fixedScale = GetComponent<FixedScale>();
            m_initalScale = transform.localScale;
            m_displayService.OnWellBoreConeSizeChanged += OnWellBoreConeSizeChanged;
            // Called once directly so the scale is right before any event fires. It needs
            // m_fixedScale and m_initalScale already set.
            OnWellBoreConeSizeChanged();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_displayService.OnWellBoreConeSizeChanged -= OnWellBoreConeSizeChanged;
        }

        protected override void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            base.ViewModelOnPropertyChanged(sender, propertyChangedEventArgs);
            if (propertyChangedEventArgs.PropertyName == "Location")
            {
                // Location is offset by the grandparent's local position: Location (10, 0, 5) with
                // the grandparent at (4, 0, 1) gives (6, 0, 4).
                gameObject.transform.localPosition = ViewModel.Location - gameObject.transform.parent.parent.transform.localPosition;
            }
        }

        private void OnWellBoreConeSizeChanged()
        {
            // Only the initial x scale is used, giving a uniform scale: x 2 with cone size 1.5
            // gives (3, 3, 3).
            float x = m_initalScale.x * m_displayService.WellboreConeSize;
            m_fixedScale.FixScale = new Vector3(x, x, x);
        }
    }
}
