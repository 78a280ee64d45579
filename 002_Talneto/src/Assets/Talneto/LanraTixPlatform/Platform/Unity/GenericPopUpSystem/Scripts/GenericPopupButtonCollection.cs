/*
 * Builds popup buttons under this transform from GenericPopupBuilder.Button entries. It tracks
 * them so that a click on any one disables all of them, and Clear destroys them together.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts
{
    public class GenericPopupButtonCollection : MonoBehaviour
    {
        [SerializeField] private GenericPopupButton m_genericPopupButtonPrefab; 
        private List<GenericPopupButton> buttons = new List<GenericPopupButton>();

        public void Clear()
        {
            foreach (var button in buttons)
            {
                Destroy(button.gameObject);
            }
            buttons.Clear();
        }

        public void AddButton(GenericPopupBuilder.Button buttonParameters)
        {
            var button = Instantiate(m_genericPopupButtonPrefab);
            button.MonoConstructor(buttonParameters.Title, buttonParameters.Color, buttonParameters.UseLoader,
                buttonParameters.HasFill);
            // worldPositionStays false keeps the prefab's local layout under this transform
            // instead of preserving its world placement.
            button.transform.SetParent(transform,false);
            button.transform.localScale = Vector3.one;
            button.onClick += buttonParameters.OnClick;
            // Subscribed after the caller's handler, so that handler runs first and then every
            // button in the collection becomes non-interactable.
            button.onClick += SetAllButtonInactive;
            buttons.Add(button);
        }

        void SetAllButtonInactive()
        {
            foreach (var button in buttons)
            {
                button.Interactable = false;
            }
        }
    }
}
