/*
 * Creates interpretation surfaces and adds picks to them through awaited commands, returning the
 * surface id in both cases. A new surface gets a generated id, the next color and a project-unique
 * name chosen by its type. Each pick carries the location with the slice and index passed in.
 */
using System.Threading.Tasks;
using Talneto.LanraTix.Geology.Core.Commands.Dtos;
using Talneto.LanraTix.Geology.Core.Enums;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using Color = Talneto.LanraTix.Platform.Core.Graphics.Color;

namespace Talneto.LanraTix.Geology.Core.Services
{
    /// <summary>
    /// Turns surface picks into commands; the results are the surface id.
    /// </summary>
    public class InterpretationController : IInterpretationController
    {
        private readonly ICommandBusWithSync m_commandBus;
        private readonly IProjectService m_projectService;

        public InterpretationController(ICommandBusWithSync commandBus, IProjectService projectService)
        {
            m_commandBus = commandBus;
            m_projectService = projectService;
        }

        public async Task<string> SurfaceCreate(Vector3 location, SurfaceType surfaceType, int slice, int index)
        {
            string id = ItemId.NewItemId();
            // Only FAULT is named as a fault; every other surface type gets a unique name built
            // from "Horizon".
            var name = surfaceType == SurfaceType.FAULT
                ? m_projectService.Project.GetUniqueName<Fault>("Fault")
                : m_projectService.Project.GetUniqueName<Horizon>("Horizon");
            await m_commandBus.DispatchAsync(new SurfaceCreateCommandDto
            {
                ItemId = id, Name = name, Color = Color.NextColor(), Location = location, Slice = slice, Index = index, SurfaceType = surfaceType
            });
            return id;
        }

        public async Task<string> SurfaceNewPick(ISurface surface, Vector3 location, int slice, int index)
        {
            // The pick goes to the surface by its item id, and that same id is returned.
            await m_commandBus.DispatchAsync(new SurfaceNewPickCommandDto { ItemId = surface.ItemId, Location = location, Slice = slice, Index = index });
            return surface.ItemId;
        }
    }
}
