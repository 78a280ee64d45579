/*
 * Shows loading-screen tips as a self-advancing slideshow with one toggle per tip. PopulateTips,
 * run on each enable, rebuilds the toggles for the injected application type and turns the first
 * one on, and that toggle's listener calls SetTip. SetTip runs a DOTween sequence that swaps the
 * content, refills the countdown image and then calls NextClicked, so tips cycle until the panel
 * is disabled. The buttons and the toggles all select through SetTip, and ActiveTip holds the
 * current tip.
 */
using Talneto.LanraTix.Platform.Unity.Extensions;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Utils;
using DG.Tweening;
using ModestTree;
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;

namespace Talneto.LanraTixPlatform.Systems.ProjectLoading
{
    public class ProjectLoadTipsPanel : MonoBehaviour
    {
        #region Project References
        [Header("Project References")]
        public TipToggle ActiveTip;
        public TipCollection TipCollection;
        public Toggle TipTogglePrefab;
        #endregion

        #region UI References
        [Header("UI References")]
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI BodyText;
        public Image TipImage;
        public ToggleGroupPublic TipToggleGroup;
        public CanvasGroup tipCanvasGroup;
        public Button PreviousButton;
        public Button NextButton;
        [SerializeField]
        private Image TipsCountDownImage;
        #endregion

        #region Settings
        [Header("Settings")]
        [SerializeField]
        private float m_tipsCountDown = 10f;
        #endregion

        [SerializeField]
        [ReadOnly]
        private List<TipToggle> m_tipToggles = new List<TipToggle>();

        private Sequence m_tipTween;
        private ColorSettings m_colorSettings;

        /// <summary>
        /// Zenject injection point for the tip source, the toggle colors and the application type
        /// that chooses the tip set.
        /// </summary>
        [Inject]
        public void Construct(TipCollection collection, ColorSettings colors, ApplicationType applicationType)
        {
            this.TipCollection = collection;
            m_colorSettings = colors;
            m_applicationType = applicationType;
        }

        [Button("Set panel to active tip")]
        private void SetTipEditor()
        {
            SetTip(ActiveTip);
        }

        #region Behaviour Methods

        private void OnEnable()
        {
            PreviousButton.onClick.AddListener(PreviousClicked);
            NextButton.onClick.AddListener(NextClicked);

            PopulateTips(TipCollection);
        }

        private void OnDisable()
        {
            PreviousButton.onClick.RemoveListener(PreviousClicked);
            NextButton.onClick.RemoveListener(NextClicked);
            // Killing the sequence stops the pending auto-advance callback while the panel is
            // hidden.
            m_tipTween?.Kill();
            m_tipTween = null;
        }

        #endregion

        #region Button Methods

        private void PreviousClicked()
        {
            // Wraps around: with 5 tips, index 0 goes to 4.
            int prevIndex = ActiveTip.Index == 0 ? m_tipToggles.Count - 1 : ActiveTip.Index - 1;

            TipToggle tip = m_tipToggles.FirstOrDefault(tip => tip.Index == prevIndex);

            SetTip(tip);
        }

        private void NextClicked()
        {
            // Wraps around: with 5 tips, index 4 goes to 0.
            int nextIndex = ActiveTip.Index == m_tipToggles.Count - 1 ? 0 : ActiveTip.Index + 1;

            TipToggle tip = m_tipToggles.FirstOrDefault(tip => tip.Index == nextIndex);

            SetTip(tip);
        }

        #endregion

        #region Tooltip Methods

        private async void PopulateTips(TipCollection tips)
        {
            // ToList takes a snapshot of the toggles before each is unregistered, and then the old
            // toggle objects are destroyed.
            TipToggleGroup.GetToggles().ToList().ForEach(toggle => TipToggleGroup.UnregisterToggle(toggle));

            TipToggleGroup.transform.DestroyChildren();

            m_tipToggles.Clear();

            // create toggles
            foreach (Tip tip in tips.GetTips(m_applicationType))
            {
                CreateTipToggle(tip);
            }

            // Turning the first toggle on lets its onValueChanged listener call SetTip, which
            // starts the slideshow; FixToggle then runs on every toggle.
            await TaskUtils.WaitTime(0.1f);
            var toggles = TipToggleGroup.GetToggles();
            if (toggles.Count > 0)
            {
                toggles.First().isOn = true;
                toggles.ForEach(FixToggle);
            }
        }

        private ApplicationType m_applicationType;

        private void CreateTipToggle(Tip tip)
        {
            // The toggle's Index is the tip's position in the application's tip array, which
            // Previous and Next step through.
            Toggle toggle = Instantiate(TipTogglePrefab);
            GameObject toggleGameObject = toggle.gameObject;
            toggleGameObject.transform.SetParent(TipToggleGroup.transform, false);
            toggleGameObject.transform.localPosition = Vector3.zero;

            TipToggleGroup.RegisterToggle(toggle);
            toggle.group = TipToggleGroup;

            TipToggle tipToggle = new TipToggle(TipCollection.GetTips(m_applicationType).IndexOf(tip), tip, toggle);
            m_tipToggles.Add(tipToggle);

            // Only a switch to on selects the tip; switching off does nothing.
            toggle.onValueChanged.AddListener(x => { if (x) SetTip(tipToggle); });

            return;
        }

        /// <summary>
        /// Switches the image off and on, then keeps the Fade transition for the
        /// TaskUtils.WaitTime(0.05f) delay before setting it back to None.
        /// </summary>
        private async void FixToggle(Toggle t)
        {
            t.image.enabled = false;
            t.image.enabled = true;

            t.toggleTransition = Toggle.ToggleTransition.Fade;
            await TaskUtils.WaitTime(0.05f);
            t.toggleTransition = Toggle.ToggleTransition.None;
        }

        private void SetTip(TipToggle tipToggle)
        {
            // Outside play mode, as with the editor button, the content is written directly, with
            // no tweens or toggle changes.
            if (tipToggle == null) return;

            if (!Application.isPlaying)
            {
                SetTip(tipToggle.Tip);
                return;
            }

            if (ActiveTip == tipToggle) return; // Don't do anything if we are already on this tip

            ActiveTip = tipToggle;

            SetToggles();

            // Any running sequence is killed first, so its pending NextClicked callback cannot
            // fire against the new tip.
            m_tipTween?.Kill();
            m_tipTween = DOTween.Sequence();

            // Steps run in order: fade out 0.3s, drain 0.2s, swap content, fade in 0.5s, a linear
            // refill over m_tipsCountDown, then advance; with the default of 10 each tip lasts
            // about 11 seconds.
            m_tipTween.Append(tipCanvasGroup.DOFade(0, 0.3f));
            m_tipTween.Append(TipsCountDownImage.DOFillAmount(0, 0.2f));

            void displayTip()
            {
                SetTip(ActiveTip.Tip);
            }

            m_tipTween
                .AppendCallback(() => displayTip());

            m_tipTween.Append(tipCanvasGroup.DOFade(1, 0.5f));
            m_tipTween.Append(TipsCountDownImage.DOFillAmount(1, m_tipsCountDown).SetEase(Ease.Linear));
            m_tipTween.AppendCallback(() => NextClicked());
        }

        private void SetTip(Tip tip)
        {
            TitleText.text = tip.Title;
            BodyText.text = tip.Body;
            TipImage.sprite = tip.TipImage;

            // Marks an attached AutoAspectRatioFitter dirty after the sprite changes.
            TipImage.GetComponent<AutoAspectRatioFitter>()?.SetDirty();
        }

        /// <summary>
        /// Pairs a tip with its toggle and its Index in the application's tip array.
        /// </summary>
        [Serializable]
        public class TipToggle
        {
            public int Index;

            public Tip Tip;

            public Toggle Toggle;

            public TipToggle(int index, Tip tip, Toggle toggle)
            {
                Index = index;
                Tip = tip;
                Toggle = toggle;
            }
        }

        /// <summary>
        /// Resets every toggle to white at scale 1, then styles the active one blue at 1.2; it must
        /// be styled last so it overrides the loop.
        /// </summary>
        private void SetToggles()
        {
            foreach (Toggle toggle in TipToggleGroup.GetToggles())
            {
                toggle.image.color = m_colorSettings.LanraTixWhite;
                toggle.transform.DOScale(1, 0.3f);

                FixToggle(toggle);
            }

            ActiveTip.Toggle.transform.DOScale(1.2f, 0.3f);
            ActiveTip.Toggle.image.color = m_colorSettings.LanraTixBlue;
        }
        # endregion
    }
}
