using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using System.Collections.Generic;

namespace Talneto.LanraTix.Geology.Core.Objects.Interfaces
{
    public interface ILogSet : IItem
    {
        /// <summary>
        /// Contains all child <see cref="ILog"/>.
        /// </summary>
        List<ILog> Logs { get; }
        /// <summary>
        /// The property template this log uses.
        /// </summary>
        IPropertyTemplate PropertyTemplate { get; set; }

        /// <summary>
        /// Used for getting the relative depth up the log based on a colorset.
        /// Possible that this also stores just a string for now.
        /// </summary>
        string CustomColorsetName { get; set; }

        /// <summary>
        /// Adds a log
        /// </summary>
        ILog AddLog(ILog log);

        /// <summary>
        /// Run again after adding or changing logs so the statistics stay current.
        /// </summary>
        void CalculateStatistics();
    }
}
