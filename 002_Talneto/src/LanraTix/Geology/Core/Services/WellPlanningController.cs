/*
 * Turns well planning requests into awaited commands on the command bus. Ids for new wellbores,
 * and for the targets that some commands create with them, are generated here before dispatch, so
 * the command and the caller use the same ids. Most methods return the wellbore id through
 * Dispatch. WellBoreCreate and WellBoreCopy instead read the new wellbore from the project by its
 * id once the command has completed. New wells get project-unique names built from "Well" or from
 * a given base name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talneto.LanraTix.Geology.Core.Commands.Dtos;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Services
{
    /// <summary>
    /// Turns well planning requests into commands. The string results are the id of the wellbore
    /// that was created or changed.
    /// </summary>
    public class WellPlanningController : IWellPlanningController
    {
        private readonly ICommandBusWithSync m_commandBus;
        private readonly IProjectService m_projectService;

        public WellPlanningController(ICommandBusWithSync commandBus, IProjectService projectService)
        {
            m_commandBus = commandBus;
            m_projectService = projectService;
        }

        /// <summary>
        /// The name is made unique among the project's wellbores, starting from "Well" when no base
        /// name is given.
        /// </summary>
        private string NewWellName(string name = "Well") => m_projectService.Project.GetUniqueName<WellBore>(name);

        /// <summary>
        /// Awaits the command, then returns the id it was given, so each public method can return
        /// this task directly.
        /// </summary>
        private async Task<string> Dispatch(ICommandDto dto, string itemId)
        {
            await m_commandBus.DispatchAsync(dto);
            return itemId;
        }

        public Task<string> WellDesignCreateVertical(Vector3 position)
        {
            string id = ItemId.NewItemId();
            // A second new id goes to the target that the command creates along with the vertical
            // well.
            return Dispatch(new WellCreateVerticalCommandDto { ItemId = id, Name = NewWellName(), TargetId = ItemId.NewItemId(), Location = position }, id);
        }

        public Task<string> WellDesignCreateDeviated(Vector3 position, TRAJECTORY_ALGORITHM algorithm)
        {
            string id = ItemId.NewItemId();
            return Dispatch(new WellCreateDeviatedCommandDto { ItemId = id, Name = NewWellName(), Location = position, Algorithm = algorithm }, id);
        }

        public Task<string> WellDesignAddTarget(IWellBore wellBore, Vector3 location, TRAJECTORY_ALGORITHM algorithm)
        {
            // The index is the current target count, read when the request is built, so the target
            // is appended: with 3 targets it goes to index 3.
            return Dispatch(new WellTargetAddCommandDto { ItemId = wellBore.ItemId, Index = wellBore.WellDesign.Targets.Count, Location = location, Algorithm = algorithm }, wellBore.ItemId);
        }

        public Task<string> WellDesignInsertTarget(IWellBore wellBore, Vector3 location, TRAJECTORY_ALGORITHM algorithm)
        {
            // The well design chooses the insert index from the location, at the time of the
            // request.
            return Dispatch(new WellTargetInsertCommandDto { ItemId = wellBore.ItemId, Index = wellBore.WellDesign.FindInsertIndex(location), Location = location, Algorithm = algorithm }, wellBore.ItemId);
        }

        public Task<string> WellDesignCreateSideTrack(IWellBore parentWellBore, Vector3 position, TRAJECTORY_ALGORITHM algorithm)
        {
            // The side track's name is the parent's name with " ST" appended, then made unique
            // among the project's wellbores.
            string id = ItemId.NewItemId();
            return Dispatch(new WellCreateSideTrackCommandDto
            {
                ItemId = id, Name = NewWellName(parentWellBore.Name + " ST"), ParentWellBoreId = parentWellBore.ItemId,
                TargetId = ItemId.NewItemId(), Location = position, Algorithm = algorithm
            }, id);
        }

        public Task<string> WellDesignRegenerate(IWellBore wellBore, TRAJECTORY_ALGORITHM algorithm)
        {
            return Dispatch(new WellRegenerateCommandDto { ItemId = wellBore.ItemId, Algorithm = algorithm }, wellBore.ItemId);
        }

        public async Task<IWellBore> WellBoreCreate(Vector3 position, List<Vector3> positions, Platform.Core.Graphics.Color color)
        {
            string id = ItemId.NewItemId();
            await m_commandBus.DispatchAsync(new WellCreateCommandDto { ItemId = id, Name = NewWellName(), Color = color, Location = position, Locations = positions });
            // The wellbore is looked up by the new id only after the command has completed.
            return m_projectService.Project.FindById<IWellBore>(id);
        }

        public async Task<IWellBore> WellBoreCopy(string name, WellBore wellBore)
        {
            string id = ItemId.NewItemId();
            // One new target id for each target of the original, in order: 3 targets give 3 ids. A
            // wellbore without a design gets an empty list.
            var targetIds = (wellBore.WellDesign?.Targets ?? new List<ITarget>()).Select(_ => (string)ItemId.NewItemId()).ToList();
            await m_commandBus.DispatchAsync(new WellCopyCommandDto { OriginalItemID = wellBore.ItemId, ItemId = id, Name = NewWellName(name), TargetIDs = targetIds });
            return m_projectService.Project.FindById<IWellBore>(id);
        }
    }
}
