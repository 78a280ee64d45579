/*
 * Checks the clipping tool in a ToolScene through three entry points. The first is the project
 * explorer's shape dropdown and side toggle. The second is a ClippingToolCommandHandler command,
 * as another player's sync would deliver. The third is room state read the way a joining player
 * reads it. Assertions look at IClippingToolService, the shape objects under ClippingToolHelper,
 * global shader keywords, and the values written into a clippable renderer's
 * MaterialPropertyBlock. EngineLoop.Run advances frames so each change reaches the scene before it
 * is checked.
 */
using Talneto.LanraTix.Geology.MRTK;
using Talneto.LanraTix.Geology.Unity.Serialization;
using Talneto.LanraTix.Geology.Unity.Services;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Systems.MenuPanels;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Commands.CommandHandlers;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Geology.MRTK.Toolbox.Tools.ClippingTool;
using Talneto.LanraTixPlatform.Systems.ProjectExplorer;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Tools
{
    public class ClippingTests
    {
        // The room's clipping tool's shape of type T.
        static T Shape<T>() where T : ClippingShapeBase => ToolScene.Find<ClippingToolHelper>().GetComponentInChildren<T>(true);

        [Fact]
        public void ChoosingACubeAndASideInTheExplorerClipsTheRegisteredModel()
        {
            using var scene = new ToolScene();
            scene.Collection(Vector3.one);
            var model = new GameObject("Horizon").AddComponent<MeshRenderer>();
            // Only a registered renderer gets the clipping values written into its property block.
            scene.Resolve<IDisplayService>().RegisterAsClippable(model);
            scene.Resolve<IMenuPanelsService>().TogglePanelState(MenuPanelType.ProjectExplorer);
            var dropdown = ToolScene.Find<ClippingShapesDropdown>().GetComponent<TMP_Dropdown>();
            Assert.True(ToolScene.Until(() => dropdown.gameObject.activeInHierarchy));

            // Chooses the option by its text; FindIndex gives -1 if there is no "Cube" option.
            // Setting value raises the dropdown's change event.
            dropdown.value = dropdown.options.FindIndex(o => o.text == "Cube");
            EngineLoop.Run(5);
            var clipping = scene.Resolve<IClippingToolService>();
            var box = Shape<ClippingBox>();
            Assert.Equal(ClippingShapeType.Cube, clipping.ClippingShape);
            Assert.True(box.gameObject.activeSelf);
            Assert.True(Shader.IsKeywordEnabled("_LANRATIX_CLIPPING_BOX"));
            var block = new MaterialPropertyBlock();
            model.GetPropertyBlock(block);
            // With the side off the box side is -1; after the toggle below it becomes 1 and
            // ClippingSide becomes true.
            Assert.Equal(-1f, block.GetFloat("_ClipBoxSide"));
            // The shader receives the box's world-to-local matrix, so points are tested in the
            // box's own space.
            Assert.Equal(box.transform.worldToLocalMatrix, block.GetMatrix(Shader.PropertyToID("_ClipBoxInverseTransform")));

            ToolScene.Click<ClipSideToggle>();
            EngineLoop.Run(2);
            model.GetPropertyBlock(block);
            Assert.True(clipping.ClippingSide);
            Assert.Equal(1f, block.GetFloat("_ClipBoxSide"));
        }

        [Fact]
        public void AShapeSyncedFromAnotherPlayerIsShownAndNoneTakesTheClippingAway()
        {
            using var scene = new ToolScene();
            scene.Collection(Vector3.one);
            var sphere = Shape<ClippingSphere>();
            var clipping = scene.Resolve<IClippingToolService>();

            // The shape arrives as an int. Side true shows up as Side.Inside on the sphere.
            new ClippingToolCommandHandler().Execute(new ClippingToolsCommandDto { Shape = (int)ClippingShapeType.Sphere, Side = true });
            EngineLoop.Run(5);
            Assert.Equal(ClippingShapeType.Sphere, clipping.ClippingShape);
            Assert.True(clipping.ClippingSide && sphere.gameObject.activeSelf);
            Assert.Equal(ClippingShapeBase.Side.Inside, sphere.ClippingSide);

            // Setting None hides the shape and turns off its shader keyword.
            clipping.SetAndSyncClippingShape(ClippingShapeType.None);
            EngineLoop.Run(2);
            Assert.False(sphere.gameObject.activeSelf);
            Assert.False(Shader.IsKeywordEnabled("_LANRATIX_CLIPPING_SPHERE"));
        }

        // A cube placed by another player, read from the room as a joining player reads it, stays placed in the room.
        [Fact]
        public void AClippingCubeReadFromTheRoomKeepsItsPlaceThere()
        {
            using var scene = new ToolScene();
            scene.Collection(Vector3.one);
            // Waits until the scene is settled before writing to the room.
            Assert.True(ToolScene.Settled());
            var session = scene.Resolve<ISessionService>();
            var clipping = (ClippingToolService)scene.Resolve<IClippingToolService>();
            var placed = new TransformValues(new Vector3(1, 2, 3), Quaternion.identity, Vector3.one);
            // The DTO is stored as JSON under the service's own id, which is where the service
            // reads it from.
            session.WriteToRoom(JsonUtility.ToJson(new ClippingToolServiceDto { ClippingShape = (int)ClippingShapeType.Cube, ClippingSide = true, TransformValues = placed }), clipping.ProvideID());
            EngineLoop.Run(2);
            // Makes the service load its state from the room as a joining player does.
            session.ReadService(clipping);
            EngineLoop.Run(2);
            var room = JsonUtility.FromJson<ClippingToolServiceDto>(session.ReadFromRoom(clipping.ProvideID()));
            Assert.Equal(ClippingShapeType.Cube, (ClippingShapeType)room.ClippingShape);
            // The room still holds the cube at the written start position after the read. If
            // TransformValues is null the comparison fails.
            Assert.Equal(placed.StartPosition, room.TransformValues?.StartPosition);
        }
    }
}
