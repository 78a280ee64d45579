/*
 * Keeps named colors as an inspector-editable asset, so code reads them from this object and they
 * can be changed without touching code. The fields fall under three headers: AR UI colors, two
 * further greys, and core pop-up colors.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Settings
{
    public class ColorSettings : ScriptableObject
    {
        [Header("AR UI Colors")]
        public Color LanraTixBlue;
        public Color LanraTixWhite;
        public Color LanraTixGreen;
        public Color LanraTixRed;
        public Color LanraTixGrey;
        [Header("2023.4")]
        public Color LanraTixDarkGrey;
        public Color LanraTixLightGrey;

        [Header("Core Pop-Up Colors")]
        public Color Blue;
        public Color Green;
        public Color BlueUI;
        public Color GreenUI;
    }
}
