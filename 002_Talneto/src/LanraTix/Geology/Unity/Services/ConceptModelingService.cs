/*
 * Keeps two flags, whether concept modeling is active and whether easy seismic movement is
 * allowed, and raises each flag's change event only when its value actually changes. Entering a
 * modeling mode turns easy seismic movement on, blocks or enables selection on the select-hover
 * service, asks the pointer service for a new pointer graphic, then raises ModelingModeSwitched.
 * Cancelling reverses those steps in the same order. Deletes and other commands go to the command
 * bus through DispatchAsync, and the returned task is not observed here.
 */
using System;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTixPlatform.Systems.Pointers.PointerVisual;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Geology.Unity.Services
{
    public class ConceptModelingService : IConceptModelingService, IService, IDefaultable
    {
        public event Action<bool> ModelingActiveChanged;
        public event Action ModelingModeSwitched;
        
        private bool m_modelingActive;
        public bool ModelingActive
        {
            get => m_modelingActive;
            set
            {
                // Equal values return early, so subscribers hear only real transitions; setting
                // true twice raises the event once.
                if (m_modelingActive == value)
                    return;

                m_modelingActive = value;
                ModelingActiveChanged?.Invoke(m_modelingActive);
            }
        }
        
        public event Action<bool> AllowEasySeismicMovementChanged;
        
        private bool m_allowEasySeismicMovement;
        public bool AllowEasySeismicMovement
        {
            get => m_allowEasySeismicMovement;
            set
            {
                if (m_allowEasySeismicMovement == value)
                    return;

                m_allowEasySeismicMovement = value;
                AllowEasySeismicMovementChanged?.Invoke(m_allowEasySeismicMovement);
            }
        }
        
        // ---------------------------------------------------------------------------------------------------------------------
        private readonly IPointerService m_pointerService;
        private readonly ICommandBusWithSync m_commandBusWithSync;
        private readonly ISelectHoverService m_selectHoverService;

        public ConceptModelingService(IPointerService pointerService, ICommandBusWithSync commandBusWithSync, ISelectHoverService selectHoverService)
        {
            m_pointerService = pointerService;
            m_commandBusWithSync = commandBusWithSync;
            m_selectHoverService = selectHoverService;

            // The backing fields already start false, so these setter calls return early and raise
            // no events during construction.
            ResetToDefaults();
        }
        
        // ---------------------------------------------------------------------------------------------------------------------
        public void ChangeModelingMode(PointerGraphicTemplate pointerGraphicTemplate, Sprite customSprite = null, Func<HitEventData, bool> isObjectApplicableFunc = null, bool allowSelection = false)
        {
            // Every mode change turns easy seismic movement on, and only CancelModelingMode or a
            // reset turns it off again.
            AllowEasySeismicMovement = true;
            
            // Selection is blocked unless allowSelection is true. Both calls pass this service as
            // the requester, and CancelModelingMode always re-enables selection.
            if (allowSelection == false)
                m_selectHoverService.BlockSelection(this);
            else
                m_selectHoverService.EnableSelection(this);
            
            // The optional sprite and applicability filter are forwarded unchanged and are null
            // when the caller omits them.
            m_pointerService.RequestPointerChange(pointerGraphicTemplate, customSprite, isObjectApplicableFunc);
            // Raised last, so handlers already see the updated pointer and selection state.
            ModelingModeSwitched?.Invoke();
        }

        public void CancelModelingMode()
        {
            AllowEasySeismicMovement = false;
            
            m_selectHoverService.EnableSelection(this);
            m_pointerService.CancelPointerChange();
            ModelingModeSwitched?.Invoke();
        }
        
        
        // ---------------------------------------------------------------------------------------------------------------------
        public void DeleteModeledItem(IItemViewModel itemViewModel)
        {
            // itemViewModel must not be null, because its Item is read directly to build the
            // descriptor. The method returns without waiting for the delete to finish.
            m_commandBusWithSync.DispatchAsync(new DeleteCommandDto
            {
                ItemDescriptor = new ItemDescriptor(itemViewModel.Item)
            });
        }

        public void DispatchCommand(ICommandDto commandDto)
        {
            m_commandBusWithSync.DispatchAsync(commandDto);
        }


        // ---------------------------------------------------------------------------------------------------------------------
        public void Reset() => ResetToDefaults();

        /// <summary>
        /// Only the two flags are reset. The pointer and the selection block are left as they are,
        /// so this does not replace CancelModelingMode.
        /// </summary>
        public void ResetToDefaults()
        {
            ModelingActive = false;
            AllowEasySeismicMovement = false;
        }
    }
}
