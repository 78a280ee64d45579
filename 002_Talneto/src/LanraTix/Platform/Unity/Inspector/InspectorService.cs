using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Platform.Unity.Controllers;

namespace Talneto.LanraTix.Platform.Unity.Inspector
{
    /// <summary>
    /// The inspector rows registered per view model type. A view model gets, in registration
    /// order, the rows of every type it is, whose conditions it meets.
    /// </summary>
    public class InspectorService : IInspectorService
    {
        private readonly List<(Type type, IInspectorRegistration registration)> m_registrations = new List<(Type, IInspectorRegistration)>();

        public void ClearRegistrations() => m_registrations.Clear();

        public void Register<T>(IInspectorRegistration inspectorRegistration) where T : IItemViewModel
            => m_registrations.Add((typeof(T), inspectorRegistration));

        public IEnumerable<IInspectorRegistration> GetInspectorRegistrations<T>(T itemViewModel) where T : IItemViewModel
            => m_registrations
                .Where(r => r.type.IsInstanceOfType(itemViewModel) && r.registration.Conditional(itemViewModel))
                .Select(r => r.registration)
                .ToList();
    }
}
