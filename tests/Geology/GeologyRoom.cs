using Xunit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Tests.Shared;
using Player;
using Talneto.LanraTix.Client.Data.Repository;
using Talneto.LanraTix.Data.Domain;
using Talneto.LanraTix.Data.Geometry;
using Talneto.LanraTix.Data.Geometry.Unity;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Cloud.Processors;
using Talneto.LanraTix.Platform.Core.Cloud.Repository;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Tests.Geology
{
    // The app started as the player starts it, the room scene loaded, a project made and geology items imported into it
    // through the repository processors from FlatBuffers blobs, as a cloud project's pull does.
    public sealed class GeologyRoom : AppHarness
    {
        public IProjectService Projects => Container.Resolve<IProjectService>();
        public IProject Project => Projects.Project;
        public ProjectViewModel ViewModel => (ProjectViewModel)Projects.ProjectViewModel;

        public GeologyRoom() : base("demo@example.com")
        {
            StartApp(Url, DataFolder("geology"));
            EngineLoop.Run(3);
            SceneManager.LoadScene(Startup.RoomScene, LoadSceneMode.Additive);
            EngineLoop.Run(3);
            Container = UnityEngine.Object.FindObjectOfType<ProjectInstaller>().GetComponent<SceneContext>().Container;
            // The user's head 1.6 m up; the project joins its room (offline, one player), whose PhotonRoom spawns the project
            // root, which loads the project (a cloud project without files: nothing imported, the items come below).
            Camera.main.transform.position = new Vector3(0, 1.6f, 0);
            Projects.SelectedProject = new ProjectModel { Id = Guid.NewGuid().ToString(), Name = "Geology", ProjectType = ProjectType.CloudProject };
            _ = Projects.JoinOrCreateRoomAsync(false, "");
            Assert.True(Until(() => Projects.Loaded));
            // The project's folder on the device, as a pulled project has one (the grids cache their meshes there).
            Project.Folder = DataFolder("geology-project");
        }

        // The repository tree of the items, imported by every processor as UnityImporter.PullAsync does, then added to the project.
        public IItem[] Import(params IRepositoryObject[] folders)
        {
            var root = RepositoryTree.Create("", folders, new JsonSerializer());
            var context = new ProcessorContext(Project, root);
            var tasks = new List<ImportTask>();
            foreach (var processor in new ProcessorService().Get()) Tasks(processor, context, tasks);
            var items = Pump(async () => (await Task.WhenAll(tasks.Select(t => t.ImportAsync(new Progress<long>(), default)))).SelectMany(x => x).ToArray());
            Project.AddRange(items);
            Until(() => items.All(i => ViewModel.GetViewModel(i) is { } vm && Projects.GameObjectLookUp.GetGameObjectWithViewModel(vm) != null));
            return items;
        }

        private static void Tasks(IProcessor processor, ProcessorContext context, List<ImportTask> tasks)
        {
            foreach (var child in context.Tree.Children)
                if (child is IRepositoryBlob blob && processor.CanHandle(blob, context)) tasks.Add(new ImportTask(processor, blob, context));
                else if (child is IRepositoryTree tree) Tasks(processor, context.With(tree), tasks);
        }

        public static T Pump<T>(Func<Task<T>> work) => Await(work());

        public static IRepositoryObject Folder(string name, params IRepositoryObject[] children) => RepositoryTree.Create(name, children, new JsonSerializer());

        public static IRepositoryObject Blob<T>(string name, T value)
        {
            var mapping = DataMapping.Default[typeof(T)];
            return new RepositoryBlob(name, mapping.ContentType, mapping.Serializer(value));
        }

        public static IRepositoryObject Entity(string id, string name, string domainType) =>
            Blob("entity", new EntityT { Id = id, Name = name, DomainType = domainType, Color = new ColorT { R = 1, G = 0.5f, B = 0, A = 1 }, Metadata = new List<MetadataT>() });

        // A horizon: a 2x2 quad trimesh at the given depth.
        public static IRepositoryObject Horizon(string id, string name, float depth) => Folder(name, Entity(id, name, "horizon"),
            Blob("trimesh", new TrimeshT
            {
                Vertices = new List<float3T> { new() { X = 0, Y = 0, Z = depth }, new() { X = 100, Y = 0, Z = depth }, new() { X = 0, Y = 100, Z = depth - 10 }, new() { X = 100, Y = 100, Z = depth - 10 } },
                Tris = new List<int> { 0, 1, 2, 2, 1, 3 }
            }));

        // A vertical well: its head at the origin, a station every 100 m of measured depth down to the given depth (its logs'
        // folders beside).
        public static IRepositoryObject Well(string id, string name, float depth, params IRepositoryObject[] logs) => Folder(name, logs.Prepend(Entity(id, name, "wellbore")).Append(
            Blob("wellbore", new WellboreT
            {
                Wellhead = new float3T(),
                Borehole = BoreholeUnion.FromMDBorehole(new MDBoreholeT
                {
                    Stations = Enumerable.Range(0, (int)(depth / 100) + 1).Select(i => new StationT { Md = i * 100, Location = new float3T { Z = -i * 100 } }).ToList()
                })
            })).ToArray());

        // The two facies classes of the grids' tests: Sand (red) and Shale (green).
        public static PropertyClassT[] SandAndShale() => new[] { new PropertyClassT { Name = "Sand", Value = 1, Color = new ColorT { R = 1, A = 1 } },
            new PropertyClassT { Name = "Shale", Value = 2, Color = new ColorT { G = 1, A = 1 } } };

        // A 2x2x2 corner-point grid (version 2: a pillar at every corner of a 100 m lattice, layers 10 m thick from a depth of 1000)
        // with a discrete property whose classes alternate cell by cell.
        public static IRepositoryObject Grid(string id, string name, params PropertyClassT[] classes)
        {
            var pillars = Enumerable.Range(0, 9).Select(p => (i: p % 3, j: p / 3)).ToList();
            return Folder(name, Entity(id, name, "grid3d"), Blob("extent", new Talneto.LanraTix.Data.Geometry.Unity.ExtentT { Center = new float3T { X = 100, Y = 100, Z = 1010 }, Size = new float3T { X = 200, Y = 200, Z = 20 } }),
                Blob("pillar-grid", new PillarGridT
                {
                    Version = 2,
                    Dimensions = new int3T { I = 2, J = 2, K = 2 },
                    Coord = pillars.SelectMany(p => new[] { new float3T { X = p.i * 100, Y = p.j * 100, Z = 1000 }, new float3T { X = p.i * 100, Y = p.j * 100, Z = 1020 } }).ToList(),
                    ZCorn = pillars.SelectMany(_ => new[] { 1000f, 1010f, 1020f }).ToList(),
                    ActNum = Enumerable.Repeat(true, 8).ToList()
                }),
                Folder("Facies", Entity(id + "-facies", "Facies", "property"), Blob("values", Enumerable.Range(0, 8).Select(c => classes[c % classes.Length].Value).ToArray()),
                    Blob("classes", new PropertyClassesT { Classes = classes.ToList() }),
                    Blob("statistics", new PropertyStatisticsT { Min = classes.Min(c => c.Value), Max = classes.Max(c => c.Value) })));
        }
    }
}
