using System;
using System.Collections.Generic;

namespace Talneto.LanraTixPlatform.Systems.InputSystem.CustomDropdown
{
    /// <summary>
    /// Connects a custom dropdown to its view model.
    /// </summary>
    public interface IDropdownConnection
    {
        /// <summary>
        /// Get the info for the buttons so an array of keyvalue pairs with the name and icon of the button for the dropdown.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<DropdownInfo> DropdownList();

        /// <summary>
        /// Set the active value in the view model of the component
        /// </summary>
        public void SetValue(string name);
        
        /// <summary>
        /// Get the active value in the view model of the component
        /// </summary>
        public string GetActiveValue();
        
        /// <summary>
        /// Raised with the name of the newly selected value.
        /// </summary>
        public event Action<string> ValueChanged;
    }
}
