/*
 * Keeps the popup builders registered through InitializedPopups, finds them by type, and passes
 * show and hide requests on as events to the listeners that display them. HidePopup raises
 * OnHidePopup with the 0.3 second animation duration. It then waits 300 ms on a thread-pool delay
 * and runs the callback on the caller's synchronization context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts.Services;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts.Services
{
    public class GenericPopupService : IGenericPopupService
    {
        /// <summary>
        /// This becomes true only after InitializedPopups has stored a list.
        /// </summary>
        public bool IsInitialized => m_genericPopupBuilders != null;
        public event Action<GenericPopupBuilder> OnShowPopup;
        public event Action<float> OnHidePopup;
        public event Action OnInitializedPopups;
        
        private readonly float m_animationDuration = 0.3f;
        private List<GenericPopupBuilder> m_genericPopupBuilders;
  

        public void HidePopup(Action onHide = null)
        {
            OnHidePopup?.Invoke(m_animationDuration);

            // FromCurrentSynchronizationContext throws if the calling thread has no
            // synchronization context.
            var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
            Task.Run(async () => { await Task.Delay(Mathf.FloorToInt(m_animationDuration * 1000)); })
                .ContinueWith(_ => { onHide?.Invoke(); },
                              scheduler);
        }

        public void ShowPopup(GenericPopupBuilder genericPopupBuilder)
        {
            OnShowPopup?.Invoke(genericPopupBuilder);
        }

        public GenericPopupBuilder GetPopup(GenericPopupBuilder.PopupType popupType)
        {
            // First throws when no builder has the requested type, and it also throws before
            // InitializedPopups has run, because the list is still null.
            return m_genericPopupBuilders.First(g => g.Type == popupType);
        }
        
        public void InitializedPopups(IEnumerable<GenericPopupBuilder> genericPopupBuilders)
        {
            // ToList copies the sequence, so later changes to the caller's collection do not
            // affect lookups.
            m_genericPopupBuilders = genericPopupBuilders.ToList();
            
            OnInitializedPopups?.Invoke();
        }
    }
}
