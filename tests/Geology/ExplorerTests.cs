using System.Linq;
using Talneto.LanraTix.Geology.Core.Objects;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Geology
{
    public class ExplorerTests
    {
        private readonly ITestOutputHelper m_out;
        public ExplorerTests(ITestOutputHelper output) => m_out = output;

        [Fact]
        public void ImportedHorizonGetsAViewModelAndAGameObject()
        {
            using var room = new GeologyRoom();
            var items = room.Import(GeologyRoom.Folder("Horizons", GeologyRoom.Horizon("h-top", "Top", -1000)));
            EngineLoop.Run(20);
            var horizon = Assert.IsType<Horizon>(Assert.Single(items));
            var vm = room.ViewModel.GetViewModel(horizon);
            Assert.NotNull(vm);
            void Dump(Transform t, string ind) { m_out.WriteLine(ind + t.name + " " + string.Join(",", t.GetComponents<Component>().Select(c => c.GetType().Name))); foreach (Transform c in t) Dump(c, ind + "  "); }
            Dump(room.Projects.ProjectCollection.transform, "");
            var th = room.Resolve<Talneto.LanraTix.Platform.Unity.Services.IUnityThreadHelperService>();
            m_out.WriteLine("light " + ((System.Collections.ICollection)th.GetType().GetField("m_lightQueue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(th)).Count + " active " + ((MonoBehaviour)th).isActiveAndEnabled);
            var ls = room.Resolve<Talneto.LanraTix.Platform.Unity.Factories.IGameObjectLoadingService>();
            m_out.WriteLine("ls " + ls + " q " + ((System.Collections.ICollection)ls.GetType().GetField("m_lightSpawnQueue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ls)).Count + " active " + ((MonoBehaviour)ls).isActiveAndEnabled);
            try { var f = room.Resolve<Talneto.LanraTix.Platform.Unity.Factories.IGameObjectFactoryService>().GetFactory(vm); m_out.WriteLine("f " + f); m_out.WriteLine("made " + f.Create((Talneto.LanraTix.Platform.Unity.Controllers.IGameObjectViewModel)vm, room.Projects.ProjectCollection.transform.GetChild(0).gameObject)); } catch (System.Exception e) { m_out.WriteLine(e.ToString()); }
            Assert.NotNull(room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(vm));
        }
    }
}
