/*
 * Chooses which set of per-item visibility flags applies to a project. A ScriptableObject holds a
 * fallback VisibilitySettings plus an array of settings tagged by project type;
 * GetDefaultVisibilitySettings returns the entry for the project's type, or the fallback. Each
 * VisibilitySettings holds one Visibility per item kind and one per admin group, and each
 * Visibility is three flags.
 */
using System;
using System.Linq;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Settings
{
    public class DefaultVisibilitySettings : ScriptableObject
    {
        public VisibilitySettings Default;
        public VisibilitySettings[] ProjectTypeVisibilitySettings;

        /// <summary>
        /// An entry matches when its SuitableProjectType equals the project's type. The first match
        /// in array order wins, so a later entry for the same type is never returned. A null
        /// project compares against a null type. For example, with entries for types A and B and a
        /// project of type C, nothing matches and Default is returned.
        /// </summary>
        public VisibilitySettings GetDefaultVisibilitySettings(ProjectModel selectedProject)
        {
            return ProjectTypeVisibilitySettings.FirstOrDefault(settings => settings.SuitableProjectType == selectedProject?.ProjectType) ?? Default;
        }
    }

    /// <summary>
    /// Serializable so the fields can be edited inside the array and the Default field. The Items
    /// header covers individual item kinds, and Admins covers the grouping objects.
    /// </summary>
    [Serializable]
    public class VisibilitySettings
    {
        /// <summary>
        /// The key GetDefaultVisibilitySettings uses to pick this entry.
        /// </summary>
        public ProjectType SuitableProjectType;
        [Header("Items")]
        public Visibility GameObjectDefaultVisibility;
        public Visibility ModelledItem;
        [Space]
        public Visibility Log;
        public Visibility LogSet;
        public Visibility Topset;
        public Visibility Wellbore;
        public Visibility AntiCollisionPlane;
        public Visibility Surface;
        public Visibility Grid3D;
        public Visibility Seismic;
        public Visibility SeismicSlice;
        public Visibility WellCoreTable;
        public Visibility CoreSet;
        public Visibility Core;
        public Visibility Area;
        public Visibility GeoRefImage;
        public Visibility InfoPoint;
        public Visibility GeoTarget;
        public Visibility SeismicLine2D;
        public Visibility MicroSeismic;
        public Visibility CrossSection;
        public Visibility Boundary;

        [Header("Admins")]
        public Visibility AnnotationAdmin;
        public Visibility SeismicAdmin;
        public Visibility HorizonAdmin;
        public Visibility FaultAdmin;
        public Visibility GenericSurfaceAdmin;
        public Visibility TopSetAdmin;
        public Visibility AntiCollisionPlaneAdmin;
        public Visibility WellboreAdmin;
        public Visibility WellDesignAdmin;
        public Visibility LogSetAdmin;
        public Visibility CoreSetAdmin;
        public Visibility Grid3DAdmin;
        public Visibility InformationPointAdmin;
        public Visibility AreaAdmin;
        public Visibility GeoRefImageAdmin;
        public Visibility GeoTargetAdmin;
        public Visibility SeismicLine2DAdmin;
        public Visibility MicroSeismicAdmin;
        public Visibility CrossSectionAdmin;
        public Visibility BoundaryAdmin;
    }

    /// <summary>
    /// A new instance starts with Enabled true and Transparent and MeshEnabled false, because only
    /// Enabled has an initializer.
    /// </summary>
    [Serializable]
    public class Visibility
    {
        public bool Transparent;
        public bool MeshEnabled;
        public bool Enabled = true;
    }
}
