/*
 * ScriptableObject asset describing optional pointer visual parts: a sprite, text and a
 * GameObject, each paired with a use flag. Through NaughtyAttributes ShowIf, the Inspector shows
 * each value only while its flag is on.
 */
using JetBrains.Annotations;
using NaughtyAttributes;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.Pointers.PointerVisual
{
    public class PointerGraphicTemplate : ScriptableObject
    {
        [SerializeField, InfoBox("The image of the modeling action will be used automatically if the component has a ModelingAction")] private bool m_useImage;
        [SerializeField, ShowIf("m_useImage")] private Sprite m_sprite;
        
        [SerializeField] private bool m_useText;
        [SerializeField, ShowIf("m_useText")] private string m_text;
        
        [SerializeField] private bool m_useGameObject;
        [SerializeField, ShowIf("m_useGameObject")] private GameObject m_gameObject;

        /// <summary>
        /// The getters return values whatever the flags say, so callers must check the Use
        /// properties themselves.
        /// </summary>
        public bool UseImage => m_useImage;
        public Sprite Sprite => m_sprite;
        public bool UseText => m_useText;
        public string Text => m_text;
        public bool UseGameObject => m_useGameObject;
        public GameObject GameObject => m_gameObject;
    }
}
