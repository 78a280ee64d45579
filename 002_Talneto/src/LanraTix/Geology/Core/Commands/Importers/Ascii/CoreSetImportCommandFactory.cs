using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Platform.Core.Commands.Import;

namespace Talneto.LanraTix.Geology.Core.Commands.Importers.Ascii
{
    /// <summary>
    /// Registers the core set importer under the "core-set" key.
    /// </summary>
    public class CoreSetImportCommandFactory : ImportCommandFactory<CoreSetImportCommand, CoreSet>
    {
        public CoreSetImportCommandFactory() : base("core-set")
        {
        }
    }
}
