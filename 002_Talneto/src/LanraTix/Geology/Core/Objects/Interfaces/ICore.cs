using Talneto.LanraTix.Platform.Core.Objects;
using System.Collections.Generic;

namespace Talneto.LanraTix.Geology.Core.Objects.Interfaces
{
    public interface ICore : IItem
    {
        /// <summary>
        /// The parent core set
        /// </summary>
        CoreSet CoreSet { get; set; }

        /// <summary>
        /// The parent wellbore
        /// </summary>
        WellBore WellBore { get; set; }

        /// <summary>
        /// The description from user annotations
        /// </summary>
        string Description { get; }
        /// <summary>
        /// The depth at the center of the core
        /// </summary>
        float Md { get; }

        /// <summary>
        /// The length of the core
        /// </summary>
        float Length { get; set; }

        /// <summary>
        /// The diameter of the core
        /// </summary>
        float Diameter { get; set; }

        /// <summary>
        /// A list of the images of this core
        /// </summary>
        List<ICoreImage> Images { get; }
    }
}
