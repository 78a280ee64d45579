/*
 * Draws a cursor visual at the primary pointer's position, made of an icon, a tooltip and an
 * optional preview object, on request from pointer service events. A request stores the
 * PointerInfo, subscribes to hover enter and chooses which elements to show. A cancel clears the
 * info, unsubscribes and hides everything. Hover entry recolors the images by applicability and
 * shows the preview only over an object under a ProjectCollection, scaled to that collection.
 * Awake starts in the cancelled state.
 */
using Talneto.LanraTix.Platform.Unity.Extensions;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Project;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Systems.Tooltip;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.Pointers.PointerVisual
{
    public class PointerGraphic : MonoBehaviour
    {
        [SerializeField] private Image m_image;

        [SerializeField] private Tooltip m_tooltip;
        [SerializeField] private Image m_tooltipImage;

        [SerializeField] private GameObject m_gameObjectVisual;

        [SerializeField] private GameObject m_parent;

        [SerializeField] private Color m_correctColor;
        [SerializeField] private Color m_incorrectColor;
        [SerializeField] private Color m_defaultColor;
        
        private IPointerService m_pointerService;
        private ISelectHoverService m_selectHoverService;
        private IScalingService m_scalingService;
        private IGameObjectFactoryService m_gameObjectFactoryService;
        /// <summary>
        /// Null while no visual is requested; OnObjectHoverEnter reads it to choose colors and
        /// whether the preview is shown.
        /// </summary>
        private PointerInfo m_pointerInfo;

        [Inject]
        private void Construct(IPointerService pointerService, ISelectHoverService selectHoverService,
            IScalingService scalingService, IGameObjectFactoryService gameObjectFactoryService)
        {
            m_pointerService = pointerService;
            m_selectHoverService = selectHoverService;
            m_scalingService = scalingService;
            m_gameObjectFactoryService = gameObjectFactoryService;
        }

        private void Awake()
        {
            m_pointerService.PointerGraphicChangeRequested += OnPointerVisualRequested;
            m_pointerService.PointerGraphicCancelled += OnPointerVisualCancelled;
            // Starts hidden. Removing a handler that was never added is a no-op for a C# event.
            OnPointerVisualCancelled();
        }

        private void Update()
        {
            // Nothing moves the visual while there is no primary pointer.
            if (m_pointerService.PrimaryPointer == null) return;

            m_pointerService.PrimaryPointer.TryGetPointerPositionOnObject(out Vector3 pointerPosition);

            transform.position = pointerPosition;
        }

        private void OnDestroy()
        {
            m_pointerService.PointerGraphicChangeRequested -= OnPointerVisualRequested;
            m_pointerService.PointerGraphicCancelled -= OnPointerVisualCancelled;
            // Also drops the hover handler in case a request is still active at destruction.
            m_selectHoverService.OnObjectHoverEnter -= OnObjectHoverEnter;
        }

        private void OnPointerVisualRequested(PointerInfo pointerInfo)
        {
            m_pointerInfo = pointerInfo;
            m_selectHoverService.OnObjectHoverEnter += OnObjectHoverEnter;
            // Applies colors for whatever is already hovered, without waiting for the next hover
            // event.
            OnObjectHoverEnter(m_selectHoverService.CurrentObjectHover);

            bool hasText = !string.IsNullOrEmpty(m_pointerInfo.Text);
            bool hasImage = m_pointerInfo.Image != null;
            bool hasPreview = m_pointerInfo.Preview != null;

            // Image with text puts the sprite in the tooltip; image alone uses the standalone
            // image; text alone uses only the tooltip.
            if (hasImage)
            {
                if (hasText)
                {
                    m_tooltipImage.sprite = m_pointerInfo.Image;
                }
                else
                {
                    m_image.sprite = m_pointerInfo.Image;
                }
            }

            if (hasText)
            {
                m_tooltip.Text = m_pointerInfo.Text;
            }

            if (hasPreview)
            {
                // Old preview children are destroyed before the new instance is parented with
                // worldPositionStays false, so it keeps its local pose under the visual.
                m_gameObjectVisual.transform.DestroyChildren();
                m_gameObjectFactoryService.Instantiate(m_pointerInfo.Preview).transform
                    .SetParent(m_gameObjectVisual.transform, false);
            }


            m_image.gameObject.SetActive(hasImage && !hasText);
            m_tooltip.gameObject.SetActive(hasText);
            m_tooltipImage.gameObject.SetActive(hasImage && hasText);
            // The preview stays hidden here; the hover call below decides whether it appears.
            m_gameObjectVisual.SetActive(false);
            
            m_parent.SetActive(true);

            // Runs again after the elements are activated, so the preview can turn on when the
            // current target is inside a ProjectCollection.
            OnObjectHoverEnter(m_selectHoverService.CurrentObjectHover);
        }

        private void OnPointerVisualCancelled()
        {
            m_pointerInfo = null;
            m_selectHoverService.OnObjectHoverEnter -= OnObjectHoverEnter;
        
            m_image.gameObject.SetActive(false);
            m_tooltip.gameObject.SetActive(false);
            m_tooltipImage.gameObject.SetActive(false);
            m_gameObjectVisual.SetActive(false);

            m_parent.SetActive(false);
        }

        private void OnObjectHoverEnter(HitEventData hitEventData)
        {
            // With no request or no applicability check, both images fall back to the default
            // color.
            if (m_pointerInfo?.IsObjectApplicableFunc != null)
            {
                bool isApplicable = m_pointerInfo.IsObjectApplicableFunc.Invoke(hitEventData);
                
                m_image.color = isApplicable ? m_correctColor : m_incorrectColor;
                m_tooltipImage.color = isApplicable ? m_correctColor : m_incorrectColor;
            }
            else
            {
                m_image.color = m_defaultColor;
                m_tooltipImage.color = m_defaultColor;
            }

            // A null target leaves the preview's visibility as it was.
            if (hitEventData.TargetObject != null)
            {
                ProjectCollection projectCollection =
                    hitEventData.TargetObject.GetComponentInParent<ProjectCollection>();
                
                if (projectCollection != null)
                {
                    
                    // Example: a collection x-scale of 2 and a scaling factor of 3 give 2 × 1.5 =
                    // 3. The cast to float keeps the half that integer division would drop. Only
                    // the x component is used, so the preview scales uniformly.
                    float f = projectCollection.transform.localScale.x *
                              ((float)m_scalingService.GetScalingFactor() / 2);
                    
                    m_gameObjectVisual.transform.localScale = new Vector3(f, f, f);
                }

                // The preview is visible only when a preview was requested and the target lies
                // under a ProjectCollection.
                m_gameObjectVisual.SetActive(m_pointerInfo != null && m_pointerInfo.Preview != null &&
                                             projectCollection != null);
            }
        }
    }
}
