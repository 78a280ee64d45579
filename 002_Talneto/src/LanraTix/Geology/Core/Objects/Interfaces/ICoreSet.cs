using Talneto.LanraTix.Platform.Core.Objects;
using System.Collections.Generic;

namespace Talneto.LanraTix.Geology.Core.Objects.Interfaces
{
    public interface ICoreSet : IItem
    {
        /// <summary>
        /// The list of cores in the core set
        /// </summary>
        List<ICore> Cores { get; }

        /// <summary>
        /// Adds a core from dto and setsthe reference to this set
        /// </summary>
        ICore AddCore(ICore core);
    }
}
