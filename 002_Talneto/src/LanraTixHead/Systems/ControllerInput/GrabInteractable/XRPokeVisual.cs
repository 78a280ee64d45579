/*
 * Shows a visual object only while the interaction group's active interactor is a poke interactor,
 * checking this on every frame.
 */
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

namespace Talneto.LanraTixHead.Systems.ControllerInput.GrabInteractable
{
    public class XRPokeVisual : MonoBehaviour
    {
        [SerializeField] private XRInteractionGroup m_xrInteractionGroup;
        [SerializeField] private GameObject m_visual;

        private void Update()
        {
            // Because this compares exact types, subclasses of XRPokeInteractor do not count.
            bool isUsingPokeInteractor = m_xrInteractionGroup.activeInteractor != null && m_xrInteractionGroup.activeInteractor.GetType() == typeof(XRPokeInteractor);
            m_visual.SetActive(isUsingPokeInteractor);
        }
    }
}
