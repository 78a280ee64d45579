/*
 * Holds one popup's definition (type, title, content text and an ordered button list) as a Unity
 * asset. It can be authored in the editor or filled in code through chained setters that each
 * return the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts
{
    [CreateAssetMenu(fileName = "GenericPopupBuilder", menuName = "AR/GenericPopupBuilder", order = 1)]
    public class GenericPopupBuilder : ScriptableObject
    {
        /// <summary>
        /// New Button instances and the short AddButton overload use DefaultColor.
        /// </summary>
        public static Color DefaultColor = new Color32(10, 141, 179, 255);
        public static Color RedColor = new Color32(255, 58, 58, 255);
        
        
        [Serializable]
        public class Button
        {
            public string Title;
            public Color Color = DefaultColor;
            public bool HasFill;
            public Action OnClick;
            public bool UseLoader;
        }
        
        public enum PopupType
        {
            DeleteAccount,
            DeleteAccountSuccess,
            ProjectTypeNotSupported,
            OpenProjectByExternal, 
            ProjectIdentifierNotFound,
            ProjectDataIncomplete,
            DiskFull,
            ProjectNotFound,
        }
        
        public PopupType Type => popupType;
        public string Title => m_title;
        public string Content => m_content;

        [SerializeField] private List<Button> m_buttons = new List<Button>();
        
        /// <summary>
        /// Returns a fresh list copy, so callers adding or removing entries do not alter m_buttons;
        /// the Button objects themselves are shared.
        /// </summary>
        public List<Button> Buttons => m_buttons.ToList();
        
        [SerializeField] string m_title;
        [SerializeField, TextArea] string m_content;
        [SerializeField] private PopupType popupType;

        public GenericPopupBuilder SetTitle(string title)
        {
            m_title = title;
            return this;
        }

        public GenericPopupBuilder SetContent(string content)
        {
            m_content = content;
            return this;
        }
        
        public GenericPopupBuilder AddButton(string title, Action onClick, bool enableLoader = false)
        {
            // Appends rather than replaces. Nothing in this class removes buttons, so repeated
            // calls on the same instance accumulate them.
            m_buttons.Add(new Button() { Title = title, OnClick = onClick, Color = DefaultColor, HasFill = true, UseLoader = enableLoader});
            return this;
        }
        /// <summary>
        /// Same as the short overload but lets the caller choose the color and fill, e.g. RedColor
        /// with no fill.
        /// </summary>
        public GenericPopupBuilder AddButton(string title, Action onClick,Color color, bool hasFill = true, bool enableLoader = false)
        {
            m_buttons.Add(new Button() {  Title = title, OnClick = onClick, Color = color, HasFill = hasFill, UseLoader = enableLoader});
            return this;
        }  
    }
}
