/*
 * Keeps a registry of button helpers keyed by their name after RemoveLocalPreferences is applied,
 * and sends button state changes to other participants as commands on the synchronised command
 * bus. Registration, removal and lookup all normalise the name the same way, so a caller may pass
 * a name in either form. Every lifecycle hook (project close, dispose, reset to defaults) just
 * empties the registry.
 */
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Geology.Unity.Viewer.Label;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Utils;

namespace Talneto.LanraTix.Platform.Unity.Services
{
    public class ButtonService : IButtonService
    {
        /// <summary>
        /// Public and mutable, so code outside the service can change it too; keys added through
        /// this service are always normalised names.
        /// </summary>
        public Dictionary<string, SquareButtonARHololensHelper> ButtonCollection = new();

        public int ProjectCloseCallbackIndex { get; } = 100;
        
        public void AddToButtonCollection(SquareButtonARHololensHelper helper)
        {
            // A second helper with the same normalised name replaces the first instead of
            // throwing, and a warning is logged.
            if (ButtonCollection.ContainsKey(helper.Name.RemoveLocalPreferences()))
            {
                DebugTools.LogWarning($"Key {helper.Name.RemoveLocalPreferences()} already existed in dictionary. Updating key...");  
                ButtonCollection[helper.Name.RemoveLocalPreferences()] = helper;
                return;
            }

            ButtonCollection.Add(helper.Name.RemoveLocalPreferences(), helper);
        }

        public void RemoveButtonFromCollection(SquareButtonARHololensHelper helper)
        {
            if (ButtonCollection.ContainsKey(helper.Name.RemoveLocalPreferences()))
            {
                ButtonCollection.Remove(helper.Name.RemoveLocalPreferences());
            }
        }

        public SquareButtonARHololensHelper GetButtonFromCollection(string name)
        {
            // Returns null when no helper is registered under the normalised name.
            ButtonCollection.TryGetValue(name.RemoveLocalPreferences(), out var result);
            return result;
        }

        public void SendbuttonState(string name, bool toggle)
        {
            var commandbus = ServiceContainer.Instance.GetService<ICommandBusWithSync>();
            // Carries the name exactly as given, without normalising it.
            var dto = new ButtonCommandDto() { ButtonName = name, IsActivated = toggle };
            commandbus.DispatchAsync(dto);
        }
        
        public void OnProjectClose()
        {
            Reset();
        }
        
        public void Dispose()
        {
            Reset();
        }

        public void ResetToDefaults()
        {
           Reset();
        }
        
        public void Reset()
        {
            ButtonCollection.Clear();
        }
    }
}
