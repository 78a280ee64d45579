/*
 * Binds one UI control to a named property of the display service. Reads go through a
 * DisplaySettingsPropertyController, which looks the property up by reflection, and writes go out
 * as commands on the command bus. Changes to that property raise OnModelChanged with the fresh
 * value, and Dispose ends the change subscription.
 */
using System;
using System.ComponentModel;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Graphics;
using Talneto.LanraTix.Platform.Unity.Serialization;
using Talneto.LanraTix.Platform.Unity.UIControl;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Unity.DisplaySettings
{
    public class DisplaySettingsConnection<T> : UiConnectionBase<T>, IDisposable
    {
        private IDisplayService m_displaySettingsService;
        private IPropertyController m_controller;
        public DisplaySettingsConnection(IDisplayService displayService, ICommandBusWithSync commandBus,
            IIdService idService, string text, string propertyName)
            : base(text)
        {
            m_displaySettingsService = displayService;
            // The subscription lets the control refresh when the property changes elsewhere;
            // Dispose removes it again.
            m_displaySettingsService.PropertyChanged += DisplaySettingsServiceOnPropertyChanged;
            m_controller = new DisplaySettingsPropertyController(m_displaySettingsService, commandBus, idService);
            // Changing PropertyName later rebinds reads, writes and the change filter to the new
            // property.
            PropertyName = propertyName;
        }
		
        /// <summary>
        /// Name of the display settings property this connection is bound to.
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// Inspector display value
        /// </summary>
        /// <returns>value of property.</returns>
        public override T GetValue()
        {
            return m_controller.GetValue<T>(PropertyName);
        }

        public override bool IsActive
        {
            get { return true; }
        }

        protected virtual void DisplaySettingsServiceOnPropertyChanged(object sender,
            PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == PropertyName)
                OnModelChanged(this.GetValue());
        }

        public override void SetValue(T value)
        {
            m_controller.SetValue<T>(PropertyName, value);
        }

        public void Dispose()
        {
            // The null check makes a second Dispose a no-op. Reads and writes still work
            // afterwards because the controller holds its own reference to the service.
            if (m_displaySettingsService != null)
            {
                m_displaySettingsService.PropertyChanged -= DisplaySettingsServiceOnPropertyChanged;
                m_displaySettingsService = null;
            }
        }
    }
}
