using Talneto.LanraTix.Platform.Core.UnitSystems;

namespace Talneto.LanraTix.Platform.Core.PropertyTemplates
{
    /// <summary>
    /// Sets up the property templates and unit systems up front, before the first lookup.
    /// </summary>
    public static class Initialize
    {
        public static void InitializeAll()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(JewelPropertyTemplateMapper).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(JewelUnitSystems).TypeHandle);
        }
    }
}
