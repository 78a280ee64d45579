/*
 * Turns geo target creation, shape changes and moves into commands on the command bus, awaiting
 * each one before returning the target's id. A shape travels as Newtonsoft JSON plus the full name
 * of its runtime type, so a subclass passed as the base shape type is recorded as the subclass. A
 * new target's id is generated here, so the caller can find the target once the command has run.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using Talneto.LanraTix.Geology.Core.Commands.Dtos;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using Color = Talneto.LanraTix.Platform.Core.Graphics.Color;

namespace Talneto.LanraTix.Geology.Core.Services
{
    /// <summary>
    /// Turns geo target edits into commands; shapes travel as JSON with their type name. The
    /// results are the geo target id.
    /// </summary>
    public class GeoTargetModelingController : IGeoTargetModelingController
    {
        private readonly ICommandBusWithSync m_commandBus;
        private readonly IProjectService m_projectService;

        public GeoTargetModelingController(ICommandBusWithSync commandBus, IProjectService projectService)
        {
            m_commandBus = commandBus;
            m_projectService = projectService;
        }

        public async Task<string> CreateGeoTarget<T>(Vector3 position, T shape, string name = "", Color color = null) where T : GeoTargetShapeBase
        {
            string id = ItemId.NewItemId();
            // An empty name is replaced by a project-unique name built from "GeoTarget", and a
            // null color by the next color from Color.NextColor.
            await m_commandBus.DispatchAsync(new GeoTargetAddCommandDto
            {
                ItemId = id,
                Name = string.IsNullOrEmpty(name) ? m_projectService.Project.GetUniqueName<GeoTarget>("GeoTarget") : name,
                Color = color ?? Color.NextColor(),
                Location = position,
                ShapeJson = JsonConvert.SerializeObject(shape),
                ShapeType = shape.GetType().FullName
            });
            return id;
        }

        public async Task<string> ChangeGeoTarget(string id, GeoTargetShapeBase shape)
        {
            // The shapes are compared as JSON text, and the type name is not compared, so a
            // different shape type with equal JSON also counts as unchanged. A target that is not
            // found serializes as null and always counts as changed.
            var shapeJson = JsonConvert.SerializeObject(shape);
            // An unchanged shape is no change, so nothing goes on the undo stack.
            if (JsonConvert.SerializeObject(m_projectService.Project.FindById<GeoTarget>(id)?.Shape) == shapeJson) return id;
            await m_commandBus.DispatchAsync(new GeoTargetChangeCommandDto { ItemId = id, ShapeJson = shapeJson, ShapeType = shape.GetType().FullName });
            return id;
        }

        public async Task<string> MoveGeoTarget(string id, Vector3 location)
        {
            // A move is dispatched even when the location is the same as before.
            await m_commandBus.DispatchAsync(new GeoTargetMoveCommandDto { ItemId = id, Location = location });
            return id;
        }
    }
}
