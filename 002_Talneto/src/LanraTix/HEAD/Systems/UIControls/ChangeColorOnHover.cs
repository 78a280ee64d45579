/*
 * Tints a list of images by pointer state. Awake sets the normal color, hover enter and exit tween
 * to the hover and normal colors, press tweens to the pressed color and release goes back to the
 * hover color. Each transition lasts m_animationTime and applies to all listed images.
 */
using Talneto.LanraTixPlatform.Platform.Unity.UIControl;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Talneto.LanraTix.HEAD.Systems.UIControls
{
    public class ChangeColorOnHover : HoverHandler, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private List<Image> m_images;
        [SerializeField]
        private float m_animationTime = 0.3f;
        [SerializeField, Space] private Color m_normalColor;
        [SerializeField] private Color m_hoverColor;
        [SerializeField] private Color m_pressedColor;

        private void Awake()
        {
            foreach (Image image in m_images)
            {
                image.color = m_normalColor;
            }
        }

        public override void OnHoverEnter(PointerEventData eventData)
        {
            foreach (Image image in m_images)
            {
                image.DOColor(m_hoverColor, m_animationTime);
            }
        }

        public override void OnHoverExit(PointerEventData eventData)
        {
            foreach (Image image in m_images)
            {
                image.DOColor(m_normalColor, m_animationTime);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            foreach (Image image in m_images)
            {
                image.DOColor(m_pressedColor, m_animationTime);
            }
        }

        /// <summary>
        /// Release always targets the hover color, treating the pointer as still over the element;
        /// the next hover exit returns the images to normal.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            foreach (Image image in m_images)
            {
                image.DOColor(m_hoverColor, m_animationTime);
            }
        }
    }
}
