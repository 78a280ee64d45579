/*
 * Raises an edit event that carries the item view model of the nearest parent ItemToggle, and
 * EditEventArgs only holds that view model for the listeners.
 */
using System;
using Talneto.LanraTix.Platform.Unity.Controllers;
using UnityEngine;

namespace Talneto.LanraTix.Platform.AR.Controls
{
    public class ItemEdit : MonoBehaviour
    {
        public event EventHandler<EditEventArgs> OnItemEdit;
        public void Edit()
        {
            OnOnItemEdit(new EditEventArgs(GetItemController()));
        }

        private IItemViewModel GetItemController()
        {
            // The as cast means a view model that is not an IItemViewModel reaches listeners as
            // null instead of throwing.
            return GetComponentInParent<ItemToggle>().GameObjectViewModel as IItemViewModel;
        }

        protected virtual void OnOnItemEdit(EditEventArgs editEventArgs)
        {
            // If no listener is attached, Edit does nothing.
            OnItemEdit?.Invoke(this, editEventArgs);
        }
    }

    public class EditEventArgs : EventArgs
    {
        public IItemViewModel ItemViewModel { get; }

        public EditEventArgs(IItemViewModel itemViewModel)
        {
            ItemViewModel = itemViewModel;
        }
    }
}
