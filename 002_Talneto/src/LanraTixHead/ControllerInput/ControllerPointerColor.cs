/*
 * Pairs a manipulation mode with a pointer color; both are set in the Unity inspector and exposed
 * read-only, and the color defaults to white.
 */
using Talneto.LanraTix.Platform.Unity.Services;
using System;
using UnityEngine;

namespace Talneto.LanraTixHead.ControllerInput
{
    [Serializable]
    public class ControllerPointerColor
    {
        [SerializeField] private ManipulationMode m_mode;
        public ManipulationMode Mode => m_mode;

        [SerializeField] private Color m_color = Color.white;
        public Color Color => m_color;
    }
}
