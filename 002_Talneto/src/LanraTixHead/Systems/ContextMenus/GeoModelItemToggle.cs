/*
 * Base for context menu toggles that act on a selected item's view model of type T. OnTargetSet
 * pulls the view model from the selectable, accepts it only when its runtime type is assignable to
 * T, subscribes to its PropertyChanged and shows m_parent only when accepted. Derived classes call
 * it first and then read isButtonSuitable before using ViewModel.
 */
using System.ComponentModel;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Selection;
using NaughtyAttributes;
using UnityEngine;

namespace Talneto.LanraTixHead.Systems.ContextMenus
{
    public abstract class GeoModelItemToggle<T> : ContextMenuToggleBase<ContextMenuHead_GeoModelItem> where T : IGameObjectViewModel
    {
        [InfoBox("The parent to disable if the button is not suitable. Will take this gameobject as default if left empty.")]
        [SerializeField] protected GameObject m_parent;
        public T ViewModel { get; private set; }
        
        protected bool isButtonSuitable;

        protected override void Awake()
        {
            base.Awake();

            if (m_parent == null)
            {
                m_parent = gameObject;
            }
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (ViewModel != null)
            {
                ViewModel.PropertyChanged -= OnPropertyChanged;
            }
        }
        
        protected override void OnTargetSet(Selectable selectable)
        {
            if (selectable.TryGetViewModel(out IGameObjectViewModel returnedViewModel))
            {
                // Checks the runtime type, so a view model implementing T passes even though the
                // selectable exposes it only as IGameObjectViewModel.
                isButtonSuitable = typeof(T).IsAssignableFrom(returnedViewModel.GetType());
                
                if(isButtonSuitable)
                {
                    ViewModel = (T) returnedViewModel;
                    ViewModel.PropertyChanged += OnPropertyChanged;
                }
            }

            m_parent.SetActive(isButtonSuitable);
        }
 
        protected abstract void OnPropertyChanged(object sender, PropertyChangedEventArgs e);
    }
}
