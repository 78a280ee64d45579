/*
 * Base for context-menu buttons. On Awake it finds the nearest context menu of type T up the
 * hierarchy and the ContextMenuButtonUI on the same object. It routes the menu's target changes to
 * OnTargetSet and button clicks to OnClicked, and it removes both handlers on destroy.
 */
using UnityEngine;
using Talneto.LanraTix.Platform.Systems.ContextMenus;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Systems.ContextMenus;

namespace Talneto.LanraTixHead.Systems.ContextMenus
{
    [RequireComponent(typeof(ContextMenuButtonUI))]
    public abstract class ContextMenuButtonBase<T> : MonoBehaviour where T : ContextMenuBase
    {
        protected ContextMenuButtonUI m_button;
        protected T m_contextMenu;

        protected abstract void OnTargetSet(Selectable selectable);
        protected abstract void OnClicked();

        protected virtual void Awake()
        {
            m_contextMenu = GetComponentInParent<T>();

            if (m_contextMenu == null)
            {
                Debug.LogError("No ContextMenu found in Parent", this);
                // Returning here also skips wiring the button, so a missing menu leaves clicks
                // unhandled.
                return;
            }

            m_contextMenu.OnTargetSet += OnTargetSet;

            m_button = GetComponent<ContextMenuButtonUI>();

            if (m_button == null)
            {
                Debug.LogError("No ButtonUI script found on ContextMenuButton", this);
                return;
            }

            m_button.OnClick += OnClicked;
        }

        /// <summary>
        /// Subclasses that override this must call the base method so that both handlers are
        /// removed.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (m_contextMenu != null)
            {
                m_contextMenu.OnTargetSet -= OnTargetSet;
            }

            if (m_button != null)
            {
                m_button.OnClick -= OnClicked;
            }
        }
    }
}
