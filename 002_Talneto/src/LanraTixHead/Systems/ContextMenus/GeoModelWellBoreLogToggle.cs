/*
 * Log toggle for a selected well bore, whose own view model supplies the listed logs.
 */
using UnityEngine;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;

namespace Talneto.LanraTixHead.Systems.ContextMenus
{
    public class GeoModelWellBoreLogToggle : GeoModelLogToggle<WellBoreViewModel>
    {
        public override WellBoreViewModel WellBoreViewModel => ViewModel;
    }
}
