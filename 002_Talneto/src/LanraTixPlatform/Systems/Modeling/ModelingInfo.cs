using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.Modeling
{
    /// <summary>
    /// Container for miniscule information of a modeling action
    /// Useful for creating custom ModelingActions from this base type
    /// </summary>
    public class ModelingInfo : ScriptableObject
    {
        [SerializeField]
        private Sprite m_icon; //visual for the pointer
        [SerializeField]
        private string m_tooltip;

        public Sprite Icon { get { return m_icon; } }
        public string Tooltip { get { return m_tooltip; } }

    }
}
