/*
 * Shows and hides the canvas groups around a window as the window's Selectable is selected or
 * deselected. Selection fades every registered group in over FadeDuration with one DOTween
 * sequence, and deselection fades them out. Start hides them instantly, so a window begins without
 * its UI. Extra groups can join at runtime through AddCanvas, and FaceCamera switches all the
 * camera-facing components on or off together.
 */
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Utils;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.ARRooms.UIControls.HolowindowControls
{
    public class HoloWindowCanvasController : MonoBehaviour
    {
        #region VariableDeclarations
        [SerializeField] private List<CanvasGroup> CanvassesAroundWindow;
        [SerializeField] private List<FaceTheCamera> CameraFacers;
        [SerializeField] private float FadeDuration = 0.3f;

        /// <summary>
        /// Set before any fade starts, so it reports the requested state even while a fade is still
        /// running.
        /// </summary>
        public bool IsShowingUI { get; private set; }

        public Selectable m_selectable;
        private Sequence m_sequence;
        #endregion

        #region MonoBehaviour Functions
        void Awake()
        {
            // Needs a Selectable on the same GameObject; the handlers subscribed here are removed
            // again in OnDestroy.
            m_selectable = GetComponent<Selectable>();
            m_selectable.OnSelected += OnSelected;
            m_selectable.OnDeselected += OnDeselected;
        }

        void OnDestroy()
        {
            m_selectable.OnSelected -= OnSelected;
            m_selectable.OnDeselected -= OnDeselected;
        }

        void Start()
        {
            ShowUI_Instant(false);
        }
        #endregion

        #region Public Functions
        public void AddCanvas(CanvasGroup canvas)
        {
            // Duplicates are ignored so one group is never given two tweens in the same sequence.
            if (CanvassesAroundWindow.Contains(canvas))
            {
                return;
            }

            CanvassesAroundWindow.Add(canvas);

            // A group added late jumps straight to the current visibility without a fade.
            canvas.alpha = IsShowingUI ? 1 : 0;
            canvas.blocksRaycasts = IsShowingUI;
            canvas.interactable = IsShowingUI;
        }

        public void FaceCamera(bool value)
        {
            foreach (FaceTheCamera faceTheCamera in CameraFacers)
            {
                faceTheCamera.enabled = value;
            }
        }
        #endregion

        #region Private Functions

        #region Events
        void OnSelected()
        {
            ShowUI(true);
        }

        void OnDeselected()
        {
            ShowUI(false);
        }
        #endregion

        private void ShowUI(bool value)
        {
            IsShowingUI = value;
            // Killing the previous sequence stops a half-finished fade from competing with the new
            // one after a quick deselect and reselect.
            m_sequence?.Kill();
            m_sequence = DOTween.Sequence();

            foreach (CanvasGroup canvas in CanvassesAroundWindow)
            {
                // Inserting every fade at time 0 runs them in parallel rather than one after
                // another.
                m_sequence.Insert(0, canvas.DOFade(value ? 1.0f : 0f, FadeDuration));
                // Raycast blocking and interactivity change at once, not when the fade ends.
                canvas.blocksRaycasts = value;
                canvas.interactable = value;
            }
        }

        private void ShowUI_Instant(bool value)
        {
            IsShowingUI = value;

            foreach (CanvasGroup canvas in CanvassesAroundWindow)
            {
                canvas.alpha = value ? 1.0f : 0;
                canvas.blocksRaycasts = value;
                canvas.interactable = value;
            }
        }
        #endregion
    }
}
