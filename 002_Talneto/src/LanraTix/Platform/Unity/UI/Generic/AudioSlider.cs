/*
 * Extends Unity's UI Slider so that playback updates don't fight a user's drag. Pointer down and
 * up raise start and stop events carrying the current value, and UpdateSlider moves the handle
 * only while no press is active.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Talneto.LanraTix.Platform.Unity.UI.Generic
{
    public class AudioSlider : Slider
    {
        public event Action<float> OnStartedSliding;
        public event Action<float> OnStoppedSliding;
        
        private bool m_isDragging;

        #region Event Handler Methods
        
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            m_isDragging = true;
            OnStartedSliding?.Invoke(m_Value);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            m_isDragging = false;
            OnStoppedSliding?.Invoke(m_Value);
        }

        public void UpdateSlider(float playbackPosition)
        {
            if (!m_isDragging)
            {
                // SetValueWithoutNotify skips onValueChanged, so listeners don't treat playback
                // updates as user edits.
                SetValueWithoutNotify(playbackPosition);
            }
        }

        #endregion
    }
}
