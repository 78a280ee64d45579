/*
 * Serializable, Inspector-filled record that pairs an InputType with a display name and an integer
 * id, exposed only through read-only getters.
 */
using System;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.MenuPanels.SettingsPanel.Scripts
{
    [Serializable]
    public class InputTypeInfo
    {
        [SerializeField] private InputType m_type;
        [SerializeField] private string m_name;
        [SerializeField] private int m_id;

        public InputType Type => m_type;
        public string Name => m_name;
        public int Id => m_id;
    }
}
