using Talneto.LanraTix.Platform.Core.Objects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talneto.LanraTix.Geology.Core.Objects.Interfaces
{
    public interface ILog : IProperty, IItem
    {
        /// <summary>
        /// Redeclared with new, so this LogSet hides the one on the base interface.
        /// </summary>
        new LogSet LogSet { get; set; }
        WellBore WellBore { get; }
        IEnumerable<float> Mds { get; }
        float Start { get; set; }
        float End { get; set; }
        /// <summary>
        /// Start, End and Step define a regular MD sampling, separate from Mds.
        /// </summary>
        float Step { get; set; }

        /// <summary>
        /// A list of the images of this log
        /// </summary>
        List<ILogImage> Images { get; }

        /// <summary>
        /// Updates the mds.
        /// </summary>
        void UpdateMds(IEnumerable<float> mds);

        /// <summary>
        /// Updates the values.
        /// </summary>
        void UpdateValues(IEnumerable<float> values);

        /// <summary>
        /// The renderer has to exist before GetLogRendererValues is called.
        /// </summary>
        Task EnsureLogRenderer();

        LogValue[] GetLogRendererValues();

        /// <summary>
        /// Returns all values in the range that are existing including the one at mdStart, and the one at mdEnd
        /// excluding mds that aren't existing
        /// e.g. mdStart = 40, mdEnd = 60 -> returns [logvalues with 40, 41, 42, ..., 60]
        /// </summary>
        List<LogValue> GetValuesInRange(float mdStart, float mdEnd);

        /// <summary>
        /// Returns the value for given md if a value exists at md
        /// </summary>
        float GetValueAtMd(float md);
    }
}
