/*
 * Reads and writes display-service properties by name. Reads use reflection on the IDisplayService
 * interface. Writes never touch the service directly; they dispatch a command carrying the
 * service's id, the property name and the value, and colours go as a dedicated colour command.
 */
using System.Reflection;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Graphics;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Extensions;
using Talneto.LanraTix.Platform.Unity.Serialization;

namespace Talneto.LanraTix.Platform.Unity.DisplaySettings
{
	public class DisplaySettingsPropertyController : IPropertyController
    {
	    private IDisplayService m_displayService;
	    private ICommandBusWithSync m_commandBus;
	    private IIdService m_idService;

	    public DisplaySettingsPropertyController(IDisplayService displayService,
		    ICommandBusWithSync commandBus, IIdService idService)
	    {
		    m_displayService = displayService;
		    m_commandBus = commandBus;
		    m_idService = idService;
	    }

	    /// <summary>
		/// Returns value for method name from display settings service
		/// </summary>
		public T GetValue<T>(string propertyName)
		{
			// An unknown name makes GetProperty return null, so the call throws. The cast unboxes
			// value types, so T must match exactly: a float property read as double throws.
			return (T) typeof(IDisplayService).GetProperty(propertyName).GetValue(m_displayService, null);
		}
		
		/// <summary>
		/// Set display setting property.
		/// </summary>
		/// <summary>Colours go by their own command; other values by the typed property command.</summary>
		public void SetValue<T>(string propertyName, T value)
		{
			if (value is Color || value is UnityEngine.Color)
			{
				// Unity colours are converted first, so both colour kinds reach the colour
				// overload as the platform Color.
				SetValue(propertyName, value is UnityEngine.Color unityColor ? unityColor.ConvertToTalneto() : (Color)(object)value);
				return;
			}

			m_commandBus.DispatchAsync(new DisplaySettingsPropertyCommandDto<T>
			{
				Id = m_idService.GetId(m_displayService),
				PropertyName = propertyName,
				Value = value
			});
		}

		public void SetValue(string propertyName, Color color)
		{
			var commandDto = new DisplaySettingsColorCommandDto
			{
				Id = m_idService.GetId(m_displayService),
				PropertyName = propertyName,
				Value = color
			};

			m_commandBus.DispatchAsync(commandDto);
		}
	}
}
