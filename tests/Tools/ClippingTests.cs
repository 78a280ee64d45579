using System.Collections.Generic;
using Photon.Pun;
using Talneto.LanraTix.Geology.MRTK;
using Talneto.LanraTix.Geology.Unity.Services;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Commands.CommandHandlers;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixPlatform.Geology.MRTK.Toolbox.Tools.ClippingTool;
using Talneto.LanraTixPlatform.Systems.ProjectExplorer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static global::Player.Scenes;

namespace Tests.Tools
{
    public class ClippingTests
    {
        static ClippingSphere ClippingTool(ToolScene scene)
        {
            ClippingSphere sphere = null;
            scene.Make("ClippingTool", go =>
            {
                go.AddComponent<PhotonView>();
                var shape = new GameObject("Sphere");
                shape.transform.SetParent(go.transform);
                shape.SetActive(false);
                shape.AddComponent<MeshRenderer>();
                sphere = shape.AddComponent<ClippingSphere>();
                Set(sphere, "m_clippingShapeType", ClippingShapeType.Sphere);
                var helper = go.AddComponent<ClippingToolHelper>();
                Set(helper, "m_ownershipHandler", go.AddComponent<OwnershipHandler>());
                Set(helper, "m_clippingShapes", new List<ClippingShapeBase> { sphere });
            });
            return sphere;
        }

        [Fact]
        public void ChoosingASphereAndASideClipsTheRegisteredModel()
        {
            using var scene = new ToolScene();
            scene.Collection(Vector3.one);
            var model = new GameObject("Horizon").AddComponent<MeshRenderer>();
            scene.Resolve<IDisplayService>().RegisterAsClippable(model);
            var sphere = ClippingTool(scene);
            var dropdown = scene.Make("Shapes", go => Set(go.AddComponent<ClippingShapesDropdown>(), "m_dropdown", go.AddComponent<TMP_Dropdown>())).GetComponent<TMP_Dropdown>();
            var side = scene.Make("Side", go =>
            {
                go.AddComponent<Button>();
                Set(go.AddComponent<ClipSideToggle>(), "m_toggleButtonHelper", go.AddComponent<ToggleButtonHelper>());
            }).GetComponent<Button>();

            dropdown.value = dropdown.options.FindIndex(o => o.text == "Sphere");
            EngineLoop.Run(5);
            var clipping = scene.Resolve<IClippingToolService>();
            Assert.Equal(ClippingShapeType.Sphere, clipping.ClippingShape);
            Assert.True(sphere.gameObject.activeSelf);
            Assert.True(Shader.IsKeywordEnabled("_LANRATIX_CLIPPING_SPHERE"));
            var block = new MaterialPropertyBlock();
            model.GetPropertyBlock(block);
            Assert.Equal(-1f, block.GetFloat("_ClipSphereSide"));
            Assert.Equal(sphere.transform.worldToLocalMatrix, block.GetMatrix(Shader.PropertyToID("_ClipSphereInverseTransform")));

            side.onClick.Invoke();
            EngineLoop.Run(2);
            model.GetPropertyBlock(block);
            Assert.True(clipping.ClippingSide);
            Assert.Equal(1f, block.GetFloat("_ClipSphereSide"));
        }

        [Fact]
        public void AShapeSyncedFromAnotherPlayerIsShownAndNoneTakesTheClippingAway()
        {
            using var scene = new ToolScene();
            scene.Collection(Vector3.one);
            var sphere = ClippingTool(scene);
            var clipping = scene.Resolve<IClippingToolService>();

            new ClippingToolCommandHandler().Execute(new ClippingToolsCommandDto { Shape = (int)ClippingShapeType.Sphere, Side = true });
            EngineLoop.Run(5);
            Assert.Equal(ClippingShapeType.Sphere, clipping.ClippingShape);
            Assert.True(clipping.ClippingSide && sphere.gameObject.activeSelf);
            Assert.Equal(ClippingShapeBase.Side.Inside, sphere.ClippingSide);

            clipping.SetAndSyncClippingShape(ClippingShapeType.None);
            EngineLoop.Run(2);
            Assert.False(sphere.gameObject.activeSelf);
            Assert.False(Shader.IsKeywordEnabled("_LANRATIX_CLIPPING_SPHERE"));
        }
    }
}
