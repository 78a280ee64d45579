using System;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;

namespace Talneto.LanraTix.HEAD.WorldTransition
{
    /// <summary>
    /// Keeps the geo model's pose per world across world transitions.
    /// </summary>
    public interface IWorldTransitionResetGeoModelService : IService, IDisposable
    {
    }
}
