/*
 * Base row button for one overview entry. It holds three inspector presets and applies one of them
 * to the outline, the button's interactivity, and the alpha of the background and title.
 */
using Talneto.LanraTix.Platform.Unity.Extensions;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Platform.HEAD.Systems.Presentation.Scripts
{
    public class OverviewStepButton : MonoBehaviour
    {
        [Header("Settings")]
        public StepState NormalState;
        public StepState SelectedState;
        public StepState DisabledState;

        [Header("UI References")]
        public Button SelectButton;
        public Image SelectionOutline;
        public Image Background;
        public TMP_Text TitleText;
        public Image CheckmarkIcon;

        public virtual void SetStepState(StepState state)
        {
            // Unity's equality reports a destroyed component as null, so calls that arrive after
            // destruction do nothing.
            if (this == null || gameObject == null)
            {
                return;
            }

            SelectionOutline.gameObject.SetActive(state.selectionOutlineVisible);
            SelectButton.interactable = state.selectButtonInteractable;
            Background.color = Background.color.SetAlpha(state.colorAlpha);
            TitleText.color = TitleText.color.SetAlpha(state.colorAlpha);
        }

        [Serializable]
        public struct StepState
        {
            public bool selectionOutlineVisible;
            public bool selectButtonInteractable;
            public float colorAlpha;
        }
    }
}
