/*
 * Registers the application's command types with two services at startup. RegisterCommands hands
 * handler types to the ICommandBus, and RegisterCommandSerializers pairs each command DTO type
 * with a serializer type on the ICommandSerializationService. Each method looks its service up in
 * the ServiceContainer singleton, so it can only register anything once that service is in the
 * container. ApplicationServices.PostSetupServices calls RegisterCommands and then
 * RegisterCommandSerializers. Neither method reads what the other writes, and neither returns a
 * value. Both lists run in parallel groups: non-generic commands first, then generic item
 * property, property-of-property, no-undo and display settings families closed over concrete value
 * types.
 */
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Core.Commands.Handlers;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Commands.CommandHandlers;
using Talneto.LanraTix.Platform.Unity.SpaceConfigurations.Commands.Dtos;
using Talneto.LanraTix.Platform.Unity.SpaceConfigurations.Commands.Handlers;
using Talneto.LanraTix.HEAD.WorldTransition.Commands;
using Talneto.LanraTixPlatform.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTixPlatform.Platform.Unity.Commands.CommandHandlers;

namespace Talneto.LanraTix.Platform.Unity.Application
{
    /// <summary>
    /// Has no access modifier, so it is internal to its assembly; it holds only static methods and
    /// the shown code never creates an instance of it.
    /// </summary>
    class ApplicationCommandRegistration
    {
        /// <summary>
        /// Passes handler Types, not instances, to the bus, one call per handler, in source order;
        /// creating handlers from those types is left to the ICommandBus implementation.
        /// </summary>
        public static void RegisterCommands()
        {
            // Resolved once and reused for every registration below, so all handlers go to the
            // same bus instance.
            var commandBus = ServiceContainer.Instance.GetService<ICommandBus>();

            // Common
            commandBus.RegisterCommandHandler(typeof(DeleteCommandHandler));
            // Each handler in this group is a non-generic type registered by a single call; a
            // handler type missing from this method is not registered by it.
            commandBus.RegisterCommandHandler(typeof(RenameCommandHandler));
            commandBus.RegisterCommandHandler(typeof(ItemVisibleCommandHandler));
            commandBus.RegisterCommandHandler(typeof(AdminVisibleCommandHandler));
            commandBus.RegisterCommandHandler(typeof(ItemWellNamesCommandHandler));
            commandBus.RegisterCommandHandler(typeof(ItemColorCommandHandler));
            commandBus.RegisterCommandHandler(typeof(DisplaySettingColorCommandHandler));
            commandBus.RegisterCommandHandler(typeof(ItemColorSetCommandHandler));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyNameCommandHandler));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyUpdateFilterCommandHandler));
            commandBus.RegisterCommandHandler(typeof(ClippingToolCommandHandler));
            commandBus.RegisterCommandHandler(typeof(ButtonCommandHandler));
            commandBus.RegisterCommandHandler(typeof(ResetRoomCommandHandler));
            commandBus.RegisterCommandHandler(typeof(ChangeLayoutCommandHandler));
            commandBus.RegisterCommandHandler(typeof(ChangeWorldCommandHandler));
            commandBus.RegisterCommandHandler(typeof(SpectatorModeCommandHandler));
            commandBus.RegisterCommandHandler(typeof(DataValueCommandDtoHandler));


            // A closed generic such as ItemPropertyCommandHandler<float> is a different Type from
            // ItemPropertyCommandHandler<int>, so each value type needs its own line; a property
            // type not listed in a family, for example long, gets no handler from this method.
            commandBus.RegisterCommandHandler(typeof(ItemPropertyCommandHandler<bool>));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyCommandHandler<string>));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyCommandHandler<int>));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyCommandHandler<float>));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyCommandHandler<double>));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyCommandHandler<UnityEngine.Vector3>));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyCommandHandler<UnityEngine.Vector2>));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyCommandHandler<UnityEngine.Vector3>));

            // Property Values
            commandBus.RegisterCommandHandler(typeof(ItemPropertyPropertyCommandHandler<bool>));
            // Uses the same type arguments as the item property group above: bool, string, int,
            // float, double, Vector3 and Vector2.
            commandBus.RegisterCommandHandler(typeof(ItemPropertyPropertyCommandHandler<string>));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyPropertyCommandHandler<int>));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyPropertyCommandHandler<float>));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyPropertyCommandHandler<double>));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyPropertyCommandHandler<UnityEngine.Vector3>));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyPropertyCommandHandler<UnityEngine.Vector2>));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyPropertyCommandHandler<UnityEngine.Vector3>));

            // While Editing
            commandBus.RegisterCommandHandler(typeof(ItemPropertyNoUndoCommandHandler<bool>));
            // Closed over the same seven value types again, so the undoable and no-undo item
            // property families cover the same property types.
            commandBus.RegisterCommandHandler(typeof(ItemPropertyNoUndoCommandHandler<string>));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyNoUndoCommandHandler<int>));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyNoUndoCommandHandler<float>));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyNoUndoCommandHandler<double>));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyNoUndoCommandHandler<UnityEngine.Vector3>));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyNoUndoCommandHandler<UnityEngine.Vector2>));
            commandBus.RegisterCommandHandler(typeof(ItemPropertyNoUndoCommandHandler<UnityEngine.Vector3>));
            
            // Display settings handlers are closed only over bool, string, int, float and double;
            // this method registers no Vector2 or Vector3 display settings handler.
            commandBus.RegisterCommandHandler(typeof(DisplaySettingsPropertyCommandHandler<bool>));
            commandBus.RegisterCommandHandler(typeof(DisplaySettingsPropertyCommandHandler<string>));
            commandBus.RegisterCommandHandler(typeof(DisplaySettingsPropertyCommandHandler<int>));
            commandBus.RegisterCommandHandler(typeof(DisplaySettingsPropertyCommandHandler<float>));
            commandBus.RegisterCommandHandler(typeof(DisplaySettingsPropertyCommandHandler<double>));

            // The no-undo display settings family uses the same five scalar types as the group
            // above.
            commandBus.RegisterCommandHandler(typeof(DisplaySettingsPropertyNoUndoCommandHandler<bool>));
            commandBus.RegisterCommandHandler(typeof(DisplaySettingsPropertyNoUndoCommandHandler<string>));
            commandBus.RegisterCommandHandler(typeof(DisplaySettingsPropertyNoUndoCommandHandler<int>));
            commandBus.RegisterCommandHandler(typeof(DisplaySettingsPropertyNoUndoCommandHandler<float>));
            commandBus.RegisterCommandHandler(typeof(DisplaySettingsPropertyNoUndoCommandHandler<double>));
        }

        /// <summary>
        /// Each Register call takes the DTO type first and its serializer type second. Generic
        /// pairs use the same type argument on both sides, for example
        /// ItemPropertyCommandDto&lt;float&gt; with ItemPropertyCommandDtoSerializer&lt;float&gt;.
        /// When called through ApplicationServices.SetupServices, this runs after RegisterCommands.
        /// </summary>
        public static void RegisterCommandSerializers()
        {
            // Resolved once from the ServiceContainer singleton and reused for every DTO and
            // serializer pair below.
            var commandSerializationService = ServiceContainer.Instance.GetService<ICommandSerializationService>();

            // Common
            commandSerializationService.Register(typeof(DeleteCommandDto), typeof(DeleteCommandDtoSerializer));
            // Non-generic DTOs, each paired with a single non-generic serializer type.
            commandSerializationService.Register(typeof(RenameCommandDto), typeof(RenameCommandDtoSerializer));
            commandSerializationService.Register(typeof(ItemVisibleCommandDto), typeof(ItemVisibleCommandDtoSerializer));
            commandSerializationService.Register(typeof(AdminVisibleCommandDto), typeof(AdminVisibleCommandDtoSerializer));
            commandSerializationService.Register(typeof(ItemWellNamesCommandDto), typeof(ItemWellNamesCommandDtoSerializer));
            commandSerializationService.Register(typeof(ClippingToolsCommandDto), typeof(ClippingToolsCommandDtoSerializer));
            commandSerializationService.Register(typeof(ButtonCommandDto), typeof(ButtonCommandDtoSerializer));
            commandSerializationService.Register(typeof(ResetRoomCommandDto), typeof(ResetRoomCommandDtoSerializer));
            commandSerializationService.Register(typeof(ChangeLayoutCommandDto), typeof(ChangeLayoutCommandDtoSerializer));
            commandSerializationService.Register(typeof(ChangeWorldCommandDto), typeof(ChangeWorldCommandDtoSerializer));
            commandSerializationService.Register(typeof(SetSpectatorModeCommandDto), typeof(SetSpectatorModeCommandDtoSerializer));

            // A DTO closed over a value type maps to the serializer closed over the same type, so
            // both type arguments on a line must change together when the line is edited.
            commandSerializationService.Register(typeof(ItemPropertyCommandDto<bool>), typeof(ItemPropertyCommandDtoSerializer<bool>));
            commandSerializationService.Register(typeof(ItemPropertyCommandDto<string>), typeof(ItemPropertyCommandDtoSerializer<string>));
            commandSerializationService.Register(typeof(ItemPropertyCommandDto<int>), typeof(ItemPropertyCommandDtoSerializer<int>));
            commandSerializationService.Register(typeof(ItemPropertyCommandDto<float>), typeof(ItemPropertyCommandDtoSerializer<float>));
            commandSerializationService.Register(typeof(ItemPropertyCommandDto<double>), typeof(ItemPropertyCommandDtoSerializer<double>));
            commandSerializationService.Register(typeof(ItemPropertyCommandDto<UnityEngine.Vector3>), typeof(ItemPropertyCommandDtoSerializer<UnityEngine.Vector3>));
            commandSerializationService.Register(typeof(ItemPropertyCommandDto<UnityEngine.Vector2>), typeof(ItemPropertyCommandDtoSerializer<UnityEngine.Vector2>));
            commandSerializationService.Register(typeof(ItemPropertyCommandDto<UnityEngine.Vector3>), typeof(ItemPropertyCommandDtoSerializer<UnityEngine.Vector3>));

            // Property Values
            commandSerializationService.Register(typeof(ItemPropertyPropertyCommandDto<bool>), typeof(ItemPropertyPropertyCommandDtoSerializer<bool>));
            // Same value types as the item property DTOs above, including the Unity vector types
            // Vector3 and Vector2.
            commandSerializationService.Register(typeof(ItemPropertyPropertyCommandDto<string>), typeof(ItemPropertyPropertyCommandDtoSerializer<string>));
            commandSerializationService.Register(typeof(ItemPropertyPropertyCommandDto<int>), typeof(ItemPropertyPropertyCommandDtoSerializer<int>));
            commandSerializationService.Register(typeof(ItemPropertyPropertyCommandDto<float>), typeof(ItemPropertyPropertyCommandDtoSerializer<float>));
            commandSerializationService.Register(typeof(ItemPropertyPropertyCommandDto<double>), typeof(ItemPropertyPropertyCommandDtoSerializer<double>));
            commandSerializationService.Register(typeof(ItemPropertyPropertyCommandDto<UnityEngine.Vector3>),typeof(ItemPropertyPropertyCommandDtoSerializer<UnityEngine.Vector3>));
            commandSerializationService.Register(typeof(ItemPropertyPropertyCommandDto<UnityEngine.Vector2>),typeof(ItemPropertyPropertyCommandDtoSerializer<UnityEngine.Vector2>));
            commandSerializationService.Register(typeof(ItemPropertyPropertyCommandDto<UnityEngine.Vector3>),typeof(ItemPropertyPropertyCommandDtoSerializer<UnityEngine.Vector3>));

            // While Editing
            commandSerializationService.Register(typeof(ItemPropertyNoUndoCommandDto<bool>),typeof(ItemPropertyNoUndoCommandDtoSerializer<bool>));
            // No-undo item property DTOs, again over bool, string, int, float, double, Vector3 and
            // Vector2.
            commandSerializationService.Register(typeof(ItemPropertyNoUndoCommandDto<string>),typeof(ItemPropertyNoUndoCommandDtoSerializer<string>));
            commandSerializationService.Register(typeof(ItemPropertyNoUndoCommandDto<int>),typeof(ItemPropertyNoUndoCommandDtoSerializer<int>));
            commandSerializationService.Register(typeof(ItemPropertyNoUndoCommandDto<float>),typeof(ItemPropertyNoUndoCommandDtoSerializer<float>));
            commandSerializationService.Register(typeof(ItemPropertyNoUndoCommandDto<double>),typeof(ItemPropertyNoUndoCommandDtoSerializer<double>));
            commandSerializationService.Register(typeof(ItemPropertyNoUndoCommandDto<UnityEngine.Vector3>),typeof(ItemPropertyNoUndoCommandDtoSerializer<UnityEngine.Vector3>));
            commandSerializationService.Register(typeof(ItemPropertyNoUndoCommandDto<UnityEngine.Vector2>),typeof(ItemPropertyNoUndoCommandDtoSerializer<UnityEngine.Vector2>));
            commandSerializationService.Register(typeof(ItemPropertyNoUndoCommandDto<UnityEngine.Vector3>),typeof(ItemPropertyNoUndoCommandDtoSerializer<UnityEngine.Vector3>));

            // Display settings property DTOs are registered only for the five scalar types, the
            // same set the display settings handlers use in RegisterCommands.
            commandSerializationService.Register(typeof(DisplaySettingsPropertyCommandDto<bool>),typeof(DisplaySettingsPropertyCommandDtoSerializer<bool>));
            commandSerializationService.Register(typeof(DisplaySettingsPropertyCommandDto<string>),typeof(DisplaySettingsPropertyCommandDtoSerializer<string>));
            commandSerializationService.Register(typeof(DisplaySettingsPropertyCommandDto<int>),typeof(DisplaySettingsPropertyCommandDtoSerializer<int>));
            commandSerializationService.Register(typeof(DisplaySettingsPropertyCommandDto<float>),typeof(DisplaySettingsPropertyCommandDtoSerializer<float>));
            commandSerializationService.Register(typeof(DisplaySettingsPropertyCommandDto<double>),typeof(DisplaySettingsPropertyCommandDtoSerializer<double>));    
            // The non-generic display settings colour DTO is paired here with its own serializer,
            // apart from the generic family around it.
            commandSerializationService.Register(typeof(DisplaySettingsColorCommandDto),typeof(DisplaySettingsColorCommandDtoSerializer));

            // The no-undo display settings DTOs cover the five scalar types and also
            // UnityEngine.Color.
            commandSerializationService.Register(typeof(DisplaySettingsPropertyNoUndoCommandDto<bool>),typeof(DisplaySettingsPropertyNoUndoCommandDtoSerializer<bool>));
            commandSerializationService.Register(typeof(DisplaySettingsPropertyNoUndoCommandDto<string>),typeof(DisplaySettingsPropertyNoUndoCommandDtoSerializer<string>));
            commandSerializationService.Register(typeof(DisplaySettingsPropertyNoUndoCommandDto<int>),typeof(DisplaySettingsPropertyNoUndoCommandDtoSerializer<int>));
            commandSerializationService.Register(typeof(DisplaySettingsPropertyNoUndoCommandDto<float>),typeof(DisplaySettingsPropertyNoUndoCommandDtoSerializer<float>));
            commandSerializationService.Register(typeof(DisplaySettingsPropertyNoUndoCommandDto<double>),typeof(DisplaySettingsPropertyNoUndoCommandDtoSerializer<double>));
            commandSerializationService.Register(typeof(DisplaySettingsPropertyNoUndoCommandDto<UnityEngine.Color>),typeof(DisplaySettingsPropertyNoUndoCommandDtoSerializer<UnityEngine.Color>));
            
            // The remaining non-generic DTOs for item colour, colour set, property name, update
            // filter and data value come after the generic families, each with its own serializer.
            commandSerializationService.Register(typeof(ItemColorCommandDto),typeof(ItemColorCommandDtoSerializer));
            commandSerializationService.Register(typeof(ItemColorSetCommandDto),typeof(ItemColorSetCommandDtoSerializer));
            commandSerializationService.Register(typeof(ItemPropertyNameCommandDto),typeof(ItemPropertyNameCommandDtoSerializer));
            commandSerializationService.Register(typeof(ItemPropertyUpdateFilterCommandDto),typeof(ItemPropertyUpdateFilterCommandDtoSerializer));
            commandSerializationService.Register(typeof(DataValueCommandDto),typeof(DataValueCommandDtoSerializer));

        }
    }
}
