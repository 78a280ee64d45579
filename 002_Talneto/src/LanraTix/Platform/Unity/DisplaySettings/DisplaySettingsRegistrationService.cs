/*
 * Keeps display-setting registrations in a list, in the order they were added, for the inspector
 * builder to read. Each registration pairs a factory DTO with its factory type. The type is
 * exposed as a Type so callers can pick the factory without knowing the generic arguments.
 */
using System;
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Unity.UIControl;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Unity.DisplaySettings
{
    public class DisplaySettingsRegistrationService : IDisplaySettingsRegistrationService
    {
        private readonly List<IDisplaySettingsRegistration> m_registrations = new List<IDisplaySettingsRegistration>();
        
        public void Register<TFactory, TFactoryDto>(
            DisplaySettingsRegistration<TFactory, TFactoryDto> inspectorRegistration)
            where TFactory : IInspectorItemFactoryBase<IDisplayService, TFactoryDto>
            where TFactoryDto : UiItemFactoryDto
        {
            // Duplicates are not checked, so registering the same object twice yields two
            // inspector items.
            m_registrations.Add(inspectorRegistration);
        }

        public void ClearRegistrations()
        {
            m_registrations.Clear();
        }

        public IEnumerable<IDisplaySettingsRegistration> GetRegistrations()
        {
            // Returns the live list, not a copy, so it reflects later Register and
            // ClearRegistrations calls.
            return m_registrations;
        }
    }

    public class DisplaySettingsRegistration<TFactory, TFactoryDto>
        : IDisplaySettingsRegistration
            where TFactory : IInspectorItemFactoryBase<IDisplayService, TFactoryDto>
            where TFactoryDto : UiItemFactoryDto
    {
        public DisplaySettingsRegistration(TFactoryDto factoryDto)
        {
            FactoryDto = factoryDto;
        }

        public UiItemFactoryDto FactoryDto { get; }

        public Type GetInspectorItemFactoryType()
        {
            return typeof(TFactory);
        }
    }
}
