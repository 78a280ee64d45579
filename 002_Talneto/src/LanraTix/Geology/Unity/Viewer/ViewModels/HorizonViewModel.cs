/*
 * View model for a horizon surface. It passes all its services to SurfaceViewModel, and its only
 * change is that resetting to defaults sets transparency from whether the horizon is modelled.
 */
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;

using System;

using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Viewer.ViewModels
{
    [Serializable]
    public sealed class HorizonViewModel : SurfaceViewModel
    {
        public HorizonViewModel(Surface horizon,
                                 IScalingService scalingService, IDisplayService displayService,
                                 IProjectService projectService, IUnitSystemService unitSystemService, DefaultVisibilitySettings visiblity,
                                 IColorSetService colorSetService, IUnityThreadHelperService threadHelper, IControl3DService control3DService, ICommandBusWithSync commandBusWithSync)
            : base(horizon, scalingService, displayService, projectService, unitSystemService,
                    visiblity, colorSetService, threadHelper, control3DService, commandBusWithSync)
        {
        }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            // Runs after the base reset, so it overrides any transparency the base set: modelled
            // horizons become transparent and all others are drawn opaque.
            Transparent = Item.IsModelled;
        }
    }
}
