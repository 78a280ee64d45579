using System.Collections.Generic;

namespace Talneto.LanraTix.Geology.Unity.Enums
{
    /// <summary>
    /// Shared registry of core image type names, held for the whole app run.
    /// </summary>
    public static class WellCoreImageTypeList
    {
        public static List<string> DWellCoreImageTypes = new List<string>();
        
        /// <summary>
        /// Adds a name only once and returns it, so calls can be chained inline.
        /// </summary>
        public static string AddType(string typeName)
        {
            if (!DWellCoreImageTypes.Contains(typeName))
            {
                DWellCoreImageTypes.Add(typeName);
            }
            return typeName;
        }
        
        /// <summary>
        /// The name shown for a core image type: "core_image_UV" shows as "UV"; other names as they
        /// are.
        /// </summary>
        public static string GetDisplayName(string typeName) =>
            typeName == null ? string.Empty : typeName.StartsWith("core_image_") ? typeName.Substring(11) : typeName;

        public static void ClearTypes()
        {
            DWellCoreImageTypes.Clear();
        }
        
     }

}
