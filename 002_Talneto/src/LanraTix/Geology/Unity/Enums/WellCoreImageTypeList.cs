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
        
        public static void ClearTypes()
        {
            DWellCoreImageTypes.Clear();
        }

        /// <summary>
        /// The name shown for a core image type: the registered name, or the type itself.
        /// </summary>
        public static string GetDisplayName(string typeName)
            => DWellCoreImageTypes.Find(x => string.Equals(x, typeName, System.StringComparison.OrdinalIgnoreCase)) ?? typeName;
        
     }

}
