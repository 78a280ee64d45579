using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Player;
using Talneto.LanraTix.Client.Data.Repository;
using Talneto.LanraTix.Data.Domain;
using Talneto.LanraTix.Data.Geometry;
using Talneto.LanraTix.Data.Geometry.Unity;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixPlatform.Systems.ProjectExplorer;
using Talneto.LanraTixPlatform.Systems.ProjectExplorer.Inspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using Talneto.LanraTix.Geology.Unity.Pointer.Seismic;
using Talneto.LanraTix.HEAD.WorldTransition;
using Talneto.LanraTix.Platform.Unity.Selection;
using Xunit;
using Selectable = Talneto.LanraTix.Platform.Unity.Selection.Selectable;
using GeometryExtentT = Talneto.LanraTix.Data.Geometry.ExtentT;

namespace Tests.Geology
{
    public class SeismicTests
    {
        const int N = 4, Edge = 2;

        // A 4x4x4 seismic cube of 32-bit floats, 3 x 2 x 1 m (in reach of the user's ray), in chunks of 2x2x2 samples (x fastest); the sample
        // (x, y, z) holds x + 10 y + 100 z, or NaN (undefined) where given.
        internal static IRepositoryObject Cube(string id, string name, params (int x, int y, int z)[] undefined)
        {
            var values = new float[N * N * N];
            for (int z = 0; z < N; z++) for (int y = 0; y < N; y++) for (int x = 0; x < N; x++)
            {
                var i = (x / Edge + N / Edge * (y / Edge + N / Edge * (z / Edge))) * Edge * Edge * Edge + x % Edge + Edge * (y % Edge + Edge * (z % Edge));
                values[i] = undefined.Contains((x, y, z)) ? float.NaN : Value(x, y, z);
            }
            return GeologyRoom.Folder(name, GeologyRoom.Entity(id, name, "seismic"),
                GeologyRoom.Blob("extent", new GeometryExtentT { Size = new double3T { X = 3, Y = 2, Z = 1 }, Rotation = new double4T { W = 1 }, MinX = 1000, MinY = 2000, MinZ = -500 }),
                GeologyRoom.Blob("volume", new VoxelVolumeT { Type = DataType.Single, Samples = new int3T { I = N, J = N, K = N }, EdgeLength = Edge, Range = new DataRangeT { Minimum = 0, Maximum = 333 }, StepSize = new int3T { I = 1, J = 1, K = 1 } }),
                new RepositoryBlob("voxel-data", DataMapping.Default[typeof(VoxelData)].ContentType, System.Runtime.InteropServices.MemoryMarshal.AsBytes(values.AsSpan()).ToArray()));
        }

        static float Value(int x, int y, int z) => x + 10 * y + 100 * z;

        // The grey the slice's texture shows for a sample: its value over the cube's data range 0..333.
        internal static byte Grey(int x, int y, int z) => (byte)(Value(x, y, z) / 333f * 255f);

        // The cube imported into the room: its view model and its slices' volume object.
        static (SeismicViewModel, Transform) Load(GeologyRoom room, IRepositoryObject cube)
        {
            var seismic = (SeismicViewModel)room.ViewModel.GetViewModel(room.Import(GeologyRoom.Folder("Seismic", cube))[0]);
            return (seismic, room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(seismic).transform.Find("Volume"));
        }

        static Texture2D Texture(Transform slice) => (Texture2D)slice.GetComponent<MeshRenderer>().material.mainTexture;

        [Fact]
        public void TheInlineSliderMovesTheSliceThroughTheCubeAndItsToggleHidesIt()
        {
            using var room = new GeologyRoom();
            var (seismic, volume) = Load(room, Cube("s-1", "Cube"));
            var (root, inline) = (volume.parent, volume.Find("Inline"));
            // The slices start in the middle of the cube; the inline one (turned to span depth and y) shows the samples at x = 2.
            Assert.Equal((2, 2, 2), (seismic.I, seismic.J, seismic.K));
            Assert.Equal(new Vector3(2, 1, 0.5f), inline.localPosition);
            Assert.True(GeologyRoom.Until(() => Texture(inline) != null));
            Assert.Equal(new byte[] { Grey(2, 0, 3), Grey(2, 0, 0), Grey(2, 3, 3), Grey(2, 3, 0) }, Texture(inline).GetPixels32().Select(p => p.r));

            // The explorer's inspector: the inline row has a toggle, and the slider in a row of its own.
            var inspector = GeologyRoom.OpenExplorer().Find("Inspector/Inline");
            T Find<T>(string name) => inspector.GetComponentsInChildren<Transform>(true).First(t => t.name == name).GetComponent<T>();
            var moves = new List<string>();
            room.Resolve<ISeismicSliceService>().OnSliceMove += (_, e) => moves.Add(e.Slice);

            room.Resolve<IExplorerService>().SelectInInspector(new InspectorSelectable { Selectable = root.GetComponent<Selectable>() });
            var slider = Find<Slider>("Slider");
            Assert.Equal((0f, 3f, 2f), (slider.minValue, slider.maxValue, slider.value));
            Assert.Equal(("0", "3"), (Find<TextMeshProUGUI>("Min").text, Find<TextMeshProUGUI>("Max").text));

            slider.value = 1;
            Assert.True(GeologyRoom.Until(() => seismic.I == 1 && inline.localPosition.x == 1 && moves.Count > 0));
            Assert.Equal(new[] { "I" }, moves);
            Assert.True(GeologyRoom.Until(() => Texture(inline).GetPixels32()[0].r == Grey(1, 0, 3)));
            Assert.Equal(new byte[] { Grey(1, 0, 3), Grey(1, 0, 0), Grey(1, 3, 3), Grey(1, 3, 0) }, Texture(inline).GetPixels32().Select(p => p.r));

            Find<Button>("Toggle").onClick.Invoke();
            Assert.True(GeologyRoom.Until(() => !seismic.ShowI && !inline.gameObject.activeSelf));
            Assert.True(GeologyRoom.Until(() => !Find<Transform>("SliderRow").gameObject.activeSelf));
            Assert.True(volume.Find("Crossline").gameObject.activeSelf);
        }

        // The mouse at a screen position with the given buttons down, for a frame.
        static void Mouse(Vector2 position, int buttons = 0)
        {
            InputSystem.QueueStateEvent(InputSystem.devices.OfType<Mouse>().First(d => d.GetType() == typeof(Mouse)), new MouseState { position = position, buttons = (ushort)buttons });
            EngineLoop.RunFrame();
        }

        [Fact]
        public void DraggingTheInlineSliceWithTheMouseStopsAtTheCubesEndAndRedrawsItsCrossSectionThere()
        {
            using var room = new GeologyRoom();
            var (seismic, volume) = Load(room, Cube("s-1", "Cube"));
            var (root, inline) = (volume.parent, volume.Find("Inline"));
            // Once the project's arrival in the room is over, the user has clicked the cube (its slices may be moved now)
            // and looks at the inline slice from aside.
            Assert.True(GeologyRoom.Until(() => Texture(inline) != null && !room.Resolve<IWorldTransitionService>().IsTransitioning));
            room.Resolve<ISelectHoverService>().SetSelection(root.GetComponent<Selectable>());
            var target = inline.position + new Vector3(0, 0.3f, 0);
            var eye = target - new Vector3(2, 0, 4);
            Camera.main.transform.SetPositionAndRotation(eye, Quaternion.LookRotation(target - eye));
            var center = new Vector2(Screen.width / 2f, Screen.height / 2f);
            var helper = inline.GetComponent<SeismicSliceHelper>();
            var indexes = new List<int>();
            seismic.PropertyChanged += (_, e) => { if (e.PropertyName == "I") indexes.Add(seismic.I); };

            // Pressed on the slice (at index 2) and dragged far to the right: the slice slides along the cube's x only, to its end.
            Mouse(center);
            Mouse(center, 1);
            Assert.True(GeologyRoom.Until(() => helper.IsHoldingSeismic));
            Mouse(center + new Vector2(600, 0), 1);
            Assert.True(GeologyRoom.Until(() => inline.localPosition == new Vector3(3, 1, 0.5f) && seismic.I == 3));
            Mouse(center + new Vector2(600, 0));
            Assert.True(GeologyRoom.Until(() => !helper.IsHoldingSeismic && Texture(inline).GetPixels32()[0].r == Grey(3, 0, 3)));
            Assert.Equal(new byte[] { Grey(3, 0, 3), Grey(3, 0, 0), Grey(3, 3, 3), Grey(3, 3, 0) }, Texture(inline).GetPixels32().Select(p => p.r));
            Assert.Equal(new[] { 3 }, indexes.Distinct());
        }

        [Fact]
        public void AnIndexBeyondTheCubeStopsItsSliceAtTheCubesEdge()
        {
            using var room = new GeologyRoom();
            var (seismic, volume) = Load(room, Cube("s-1", "Cube"));
            var (inline, crossline) = (volume.Find("Inline"), volume.Find("Crossline"));

            // Indices past either end, as a synced change from another user may bring them: each slice stops at the edge it passed.
            seismic.SetAndSyncValue("I", 99);
            seismic.SetAndSyncValue("J", -3);
            Assert.True(GeologyRoom.Until(() => seismic.I == 99 && seismic.J == -3));
            GeologyRoom.Until(() => (inline.localPosition, crossline.localPosition) == (new Vector3(3, 1, 0.5f), new Vector3(1.5f, 0, 0.5f)));
            Assert.Equal((new Vector3(3, 1, 0.5f), new Vector3(1.5f, 0, 0.5f)), (inline.localPosition, crossline.localPosition));
            // The crossline slice (spanning depth and x) shows the first samples in y.
            Assert.True(GeologyRoom.Until(() => Texture(crossline)?.GetPixels32()[2].r == Grey(3, 0, 3)));
            Assert.Equal(new byte[] { Grey(0, 0, 3), Grey(0, 0, 0), Grey(3, 0, 3), Grey(3, 0, 0) }, Texture(crossline).GetPixels32().Select(p => p.r));
        }

        [Fact]
        public void UndefinedSamplesShowClearOnTheSlices()
        {
            using var room = new GeologyRoom();
            var (seismic, volume) = Load(room, Cube("s-1", "Cube", (2, 0, 3), (2, 3, 0)));
            var inline = volume.Find("Inline");
            Assert.True(GeologyRoom.Until(() => Texture(inline) != null));
            var clear = new Color32(0, 0, 0, 0);
            Assert.Equal(new[] { clear, new Color32(Grey(2, 0, 0), Grey(2, 0, 0), Grey(2, 0, 0), 255), new Color32(Grey(2, 3, 3), Grey(2, 3, 3), Grey(2, 3, 3), 255), clear }, Texture(inline).GetPixels32());
        }

        [Fact]
        public void AVerticalCrossSectionStandsAlongItsLineBetweenItsDepths()
        {
            using var room = new GeologyRoom();
            var entity = new EntityT { Id = "x-1", Name = "Section A", DomainType = "vertical-cross-section", Color = new ColorT { A = 1 },
                Metadata = new List<MetadataT> { new() { Key = "ZMin", Value = "-1200" }, new() { Key = "ZMax", Value = "-1000" } } };
            var line = new PolylineT { Points = new List<float3T> { new() { X = 0, Y = 0 }, new() { X = 100, Y = 0 }, new() { X = 100, Y = 50 } } };
            var items = room.Import(GeologyRoom.Folder("Sections", GeologyRoom.Folder("Section A", GeologyRoom.Blob("entity", entity),
                GeologyRoom.Blob("polyline-set", new PolylineSetT { Polylines = new() { line } }))));
            var section = (CrossSectionViewModel)room.ViewModel.GetViewModel(items[0]);
            var wall = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(section).GetComponent<MeshFilter>();
            // A wall of two quads: each point of the line, at ZMin and at ZMax.
            Assert.True(GeologyRoom.Until(() => wall.sharedMesh?.vertexCount > 0));
            Assert.Equal(new[] { new Vector3(0, 0, -1200), new Vector3(0, 0, -1000), new Vector3(100, 0, -1200), new Vector3(100, 0, -1000), new Vector3(100, 50, -1200), new Vector3(100, 50, -1000) },
                wall.sharedMesh.vertices);
            Assert.Equal(12, wall.sharedMesh.triangles.Length);
        }

        // The stored depths are read the same on a machine whose locale writes a decimal comma.
        [Fact]
        public void ACrossSectionsDecimalDepthsHoldUnderACommaLocale()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using var room = new GeologyRoom();
                var entity = new EntityT { Id = "x-1", Name = "Section A", DomainType = "vertical-cross-section", Color = new ColorT { A = 1 },
                    Metadata = new List<MetadataT> { new() { Key = "ZMin", Value = "-1200.5" }, new() { Key = "ZMax", Value = "-1000.25" } } };
                var line = new PolylineT { Points = new List<float3T> { new() { X = 0, Y = 0 }, new() { X = 100, Y = 0 } } };
                var items = room.Import(GeologyRoom.Folder("Sections", GeologyRoom.Folder("Section A", GeologyRoom.Blob("entity", entity),
                    GeologyRoom.Blob("polyline-set", new PolylineSetT { Polylines = new() { line } }))));
                var wall = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(room.ViewModel.GetViewModel(items[0])).GetComponent<MeshFilter>();
                Assert.True(GeologyRoom.Until(() => wall.sharedMesh?.vertexCount > 0));
                Assert.Equal(new[] { -1200.5f, -1000.25f }, wall.sharedMesh.vertices.Take(2).Select(v => v.z));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
