/*
 * Lists the user-selectable world containers by their UI names and keeps the choice in sync with
 * the display service's RoomName. A pick maps the UI name to its WorldName and sets RoomName. A
 * RoomName change maps back to the UI name and selects that option without notifying.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.HEAD.WorldTransition;
using Talneto.LanraTixPlatform.UIAssets.Scripts;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer
{
    public class EnvironmentDropdown : DropdownBase
    {
        IDisplayService m_displayService;
        IWorldTransitionService m_worldTransitionService;

        [Inject]
        private void Construct(IDisplayService displayService, IWorldTransitionService worldTransitionService)
        {
            m_displayService = displayService;
            m_worldTransitionService = worldTransitionService;
        }

        protected override void Awake()
        {
            base.Awake();
            m_displayService.PropertyChanged += OnPropertyChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_displayService.PropertyChanged -= OnPropertyChanged;
        }

        protected override List<string> GetDropdownNames()
        {
            // Only containers with IsUserSelecable appear, so option indexes do not line up with
            // WorldContainers, and the handlers map by name instead.
            return m_worldTransitionService.WorldContainers.Where(container => container.IsUserSelecable).Select(container => container.UIWorldName).ToList();
        }

        protected override void OnDropdownChanged(int value, string name)
        {
            // First throws if no container has this UI name; if several share the name, the first
            // one wins.
            var worldToMoveTo = m_worldTransitionService.WorldContainers.First(x => x.UIWorldName == name).WorldName;
            m_displayService.SetValue(nameof(m_displayService.RoomName), worldToMoveTo);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(m_displayService.RoomName))
            {
                // First throws if RoomName matches no container's WorldName.
                var nameToSelect = m_worldTransitionService.WorldContainers.First(x => x.WorldName == m_displayService.RoomName).UIWorldName;
                SetValueWithoutNotify(nameToSelect);
            }
        }
    }
}
