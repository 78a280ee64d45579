using System.Collections.Generic;
using UnityEngine;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Geology.Core.Services;

namespace Talneto.LanraTix.Geology.Core.Objects.Interfaces
{
    public interface IWellBore : IPropertyProvider
    {
        /**
        * List of 3D dimensional points along the Well center line
        * */
        List<IStation> Stations { get; set; }
        IStation TieIn { get; set; }
        /// <summary>
        /// GetStation looks up by double MD, while GetStationUsingDepth takes a float depth.
        /// </summary>
        IStation GetStation(double md);
        void AddLocation(double x, double y, double z);
        IStation AddStation(double md, double inc, double azi);
        /// <summary>
        /// This overload also takes a location, next to MD, inclination and azimuth.
        /// </summary>
        IStation AddStation(double md, double inc, double azi, float x, float y, float z);
        IStation GetNearestStation(Vector3 inputLocation);

        /// <summary>
        /// Recalculate after adding or changing stations so the locations follow the new survey.
        /// </summary>
        void CalculateLocations();

        // Instead of iterating over all the stations, just iterate to get useful points
        List<IStation> GetSimplifiedRepresentation();

        /// <summary>
        /// Checks whether an MD lies within the wellbore's range.
        /// </summary>
        bool IsMdInRange(double md);
        Vector3 GetFirstLocation();

        /// <summary>
        /// The trajectory algorithm used for this wellbore.
        /// </summary>
        TRAJECTORY_ALGORITHM TrajectoryAlgorithm { get; set; }

        /// <summary>
        /// DFE from the trimesh.  Oftentimes exists in wellbores 
        /// where there is no Derrick Floor Trimesh present.
        /// </summary>
        float DFE { get; }

        /// <summary>
        /// The well design of this wellbore
        /// </summary>
        IWellDesign WellDesign { get; set; }

        List<ILog> Logs { get; }
        void AddLog(ILog log);

        /// <summary>
        /// List of the cores for this wellbore, read from annotations
        /// </summary>
        List<ICore> Cores { get; }
        void AddCore(ICore core);
        /// <summary>
        /// Retrieves the existing stations that intersect between the given measured depths (inclusive)
        /// </summary>
        List<IStation> GetStationsBetween(double startMD, double endMD);


        /// <summary>
        /// Retrieves the existing station from the depth
        /// </summary>
        IStation GetStationUsingDepth(float depth);

        /// <summary>
        /// Calculates the MD, Inclination and Azimuth from the XYZ data 
        /// </summary>
        void CalculateMdIncAziFromXYZ();
    }
}
