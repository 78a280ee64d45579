/*
 * Base for a UI toggle bound to one IGameObjectViewModel. Setting GameObjectViewModel moves the
 * PropertyChanged subscription to the new model and calls Reconcile, which pushes the full state
 * through the abstract Do hooks. After that, only ActiveSelf and Name changes refresh their
 * matching hook. SetVisible asks for a visibility change by dispatching a command on the command
 * bus instead of changing the view model directly.
 */
using System.ComponentModel;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Commands;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Controllers;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Talneto.LanraTix.Platform.Unity.UIControl
{
    public abstract class ItemVisibilityToggleBase : MonoBehaviour
    {
        private IGameObjectViewModel m_gameObjectViewModel;
        public IGameObjectViewModel GameObjectViewModel
        {
            get => m_gameObjectViewModel;
            set
            {
                // Assigning the same instance again does nothing, which prevents a second
                // PropertyChanged subscription and a redundant Reconcile.
                if (value == m_gameObjectViewModel)
                    return;

                if (m_gameObjectViewModel != null)
                    m_gameObjectViewModel.PropertyChanged -= ViewModelOnPropertyChanged;

                m_gameObjectViewModel = value;

                if (m_gameObjectViewModel != null)
                    m_gameObjectViewModel.PropertyChanged += ViewModelOnPropertyChanged;

                // Reconcile also runs when the model is set to null, so subclasses' Do hooks are
                // called with null.
                Reconcile();
            }
        }

        /// <summary>
        /// Hooks run in this order: toggle setup, then text, then active state. A subclass that
        /// overrides Reconcile decides whether this sequence still runs.
        /// </summary>
        public virtual void Reconcile()
        {
            DoSetupActiveSelfToggle(m_gameObjectViewModel);
            DoSetText(m_gameObjectViewModel);
            DoSetActiveSelf(m_gameObjectViewModel);
        }

        protected abstract void DoSetupActiveSelfToggle(IGameObjectViewModel viewModel);
        protected abstract void DoSetText(IGameObjectViewModel viewModel);
        protected abstract void DoSetActiveSelf(IGameObjectViewModel viewModel);
        protected abstract void DoSetClickEvent(UnityAction onClick);


        protected void SetVisible(IGameObjectViewModel viewModel, bool visible)
        {
            // IAdminViewModel is checked first, so a model that is both kinds gets the admin
            // command. A model that is neither kind dispatches nothing.
            if (viewModel is IAdminViewModel administration)
            {
                // The bus is looked up from the global ServiceContainer on each call instead of
                // being cached.
                var bus = ServiceContainer.Instance.GetService<ICommandBusWithSync>();
                
                var command = new AdminVisibleCommandDto
                {
                    Guid = administration.Guid,
                    Visible = visible
                };
                bus.DispatchAsync(command);
            }
            else if (viewModel is IItemViewModel item)
            {
                var bus = ServiceContainer.Instance.GetService<ICommandBusWithSync>();
                // An item is identified by an ItemDescriptor built from item.Item, while an
                // administration is identified by its Guid.
                var command = new ItemVisibleCommandDto
                {
                    ItemDescriptor = new ItemDescriptor(item.Item),
                    Visible = visible
                };
                bus.DispatchAsync(command);
            }
        }

        public void AddListener(UnityAction onClick)
        {
            // Registering the click handler is left to the subclass, which owns the actual
            // control.
            DoSetClickEvent(onClick);
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The sender is cast to the view model without a check, and property names other than
            // ActiveSelf and Name are ignored.
            var viewModel = (IGameObjectViewModel) sender;
            switch (propertyChangedEventArgs.PropertyName)
            {
                case nameof(IGameObjectViewModel.ActiveSelf):
                    DoSetActiveSelf(viewModel);
                    break;
                case nameof(IGameObjectViewModel.Name):
                    DoSetText(viewModel);
                    break;
            }
        }
     
    }
}
