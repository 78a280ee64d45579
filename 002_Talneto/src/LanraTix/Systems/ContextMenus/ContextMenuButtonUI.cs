using System;
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Systems.ContextMenus
{
    /// <summary>
    /// A context menu button: raises OnClick when clicked while this component is enabled.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ContextMenuButtonUI : MonoBehaviour
    {
        public event Action OnClick;

        private void Awake() => GetComponent<Button>().onClick.AddListener(Click);

        private void Click()
        {
            if (enabled) OnClick?.Invoke();
        }
    }
}
