using System.Threading.Tasks;
using Talneto.LanraTix.Geology.Core.Sketch;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Controllers;

namespace Talneto.LanraTix.Platform.Core.Imports
{
    /// <summary>
    /// Opens the sketch project: the sketch saved on this device is loaded into the sketch model.
    /// </summary>
    public sealed class ImportFromSketch
    {
        public ImportFromSketch(ImportService importService)
        {
        }

        public Task<bool> ImportAsync(ProjectViewModel projectViewModel)
        {
            if (SketchModel.Instance == null)
            {
                new SketchModel(projectViewModel?.Name);
            }

            SketchModel.Instance.OnLoad();
            return Task.FromResult(true);
        }
    }
}
