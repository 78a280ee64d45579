using System.Collections.Generic;
using System.Threading.Tasks;
using Talneto.LanraTix.Client.Data.Repository;
using Talneto.LanraTix.Data.Domain;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Platform.Core.Cloud.Processors;
using Talneto.LanraTix.Platform.Core.Objects;
using UnityEngine;
using Talneto.LanraTix.Platform.Core.Cloud.Repository;

namespace Talneto.LanraTix.Geology.Core.Processors.Import
{
    /// <summary>
    /// Shared import path for surfaces; subclasses only supply the geometry through ReadSurface.
    /// </summary>
    internal abstract class SurfaceImportProcessorBase<T> : BufferProcessorBase<T>
    {
        protected SurfaceImportProcessorBase()
            : base(typeof(Surface), "Surface")
        {
        }

        protected override IEnumerable<ProcessorPart> GetParts(IRepositoryBlob root)
        {
            // The entity definition is a sibling of the root blob, while properties are looked up
            // two folders up; a missing grandparent passes null to FindProperties.
            yield return ProcessorPart.For(root.FindSibling<EntityT>());
            foreach (IRepositoryBlob propertyBlob in PropertyImportProcessor.FindProperties(folder: root.Parent?.Parent))
            {
                yield return ProcessorPart.For(propertyBlob);
            }
        }

        protected override async Task<IEnumerable<IItem>> ImportAsync(IRepositoryBlob blob, ProcessorContext context)
        {
            Surface surface = await SurfaceFactory.Create(blob);

            Representation representation = await ReadSurface(surface: surface, blob: blob);
            // Geometry must be read before Initialize, which takes the representation it returned.
            surface.Initialize(representation: representation);

            // Properties are added with the parent of the current tree, matching the folder two
            // levels up where they were found.
            await PropertyImportProcessor.AddPropertiesAsync(surface, context.With(context.Tree.Parent));
            // Runs after properties are added, so it can see whether a depth property already came
            // in with them.
            surface.EnsureDepthProperty();

            Debug.Log(message: $"Imported: {surface.Name}");
            return new List<IItem> {surface};
        }

        protected abstract Task<Representation> ReadSurface(Surface surface, IRepositoryBlob blob);
    }
}
