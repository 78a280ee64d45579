/*
 * Places a pop-up panel relative to an anchor transform, syncs its shown state through SendValue,
 * and moves it back with tweens. Awake stores the local pose as the home pose. Start forwards the
 * child manipulation events to OnManipulation, which derived panels override. ResetPopUp and Reset
 * return to the home pose through SetTransformValues, which owns the single running move sequence.
 */
using System;
using System.Threading.Tasks;
using DG.Tweening;
using Talneto.LanraTix.Platform.Unity.ARRooms.UIControls.HolowindowControls;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using TMPro;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.UIControl.PopUpPanels
{
    /// <summary>
    /// Base of the pop-up panels shared in the room. A pop-up starts attached to its anchor (its
    /// parent when it wakes) and can be moved off it; its shown state and parenting are synced.
    /// </summary>
    public abstract class BasePopUpHelper : PhotonViewControlsManager
    {
        [SerializeField] private GameObject m_popUp;
        [SerializeField] private UIManipulationMediator m_manipulationMediator;
        [SerializeField] private Transform m_detachedParent;
        [SerializeField] private float m_moveDuration = 0.3f;

        public GameObject Background;
        public TMP_Text TitleText;
        public TMP_Text SubTitleText;
        public Transform HeaderButtons;

        private Transform m_anchor;
        private Vector3 m_homePosition;
        private Quaternion m_homeRotation;
        private Vector3 m_homeScale;
        private ManipulationMediator m_objectManipulation;
        private Sequence m_move;

        /// <summary>The anchor is the parent the pop-up has when it is first attached.</summary>
        private Transform Anchor => m_anchor != null ? m_anchor : m_anchor = transform.parent;

        public GameObject PopUp => m_popUp != null ? m_popUp : gameObject;

        public UIManipulationMediator ManipulationMediator => m_manipulationMediator;

        protected override void Awake()
        {
            base.Awake();
            // The home pose is local to the parent at wake. ResetPopUp therefore only puts the
            // pop-up back in place when it is again parented to that same anchor.
            m_homePosition = transform.localPosition;
            m_homeRotation = transform.localRotation;
            m_homeScale = transform.localScale;
        }

        protected override void Start()
        {
            base.Start();
            // Inactive children are included, so a mediator on a hidden part of the pop-up is
            // still hooked.
            m_objectManipulation = GetComponentInChildren<ManipulationMediator>(true);
            if (m_objectManipulation != null)
            {
                m_objectManipulation.ObjectManipulationStarted += OnManipulationStarted;
                m_objectManipulation.ObjectManipulationEnded += OnManipulationEnded;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // A running move is killed so its tweens do not touch this transform after
            // destruction.
            m_move?.Kill();
            if (m_objectManipulation != null)
            {
                m_objectManipulation.ObjectManipulationStarted -= OnManipulationStarted;
                m_objectManipulation.ObjectManipulationEnded -= OnManipulationEnded;
            }
        }

        private void OnManipulationStarted() => OnManipulation(true);

        private void OnManipulationEnded() => OnManipulation(false);

        public virtual void OnManipulation(bool manipulating)
        {
        }

        /// <summary>Shows or hides the pop-up for every participant.</summary>
        public void SetToggleState(bool state) => SendValue<bool>(Toggle, state);

        public virtual void Toggle(bool state) => PopUp.SetActive(state);

        /// <summary>Attaches the pop-up to its anchor, or leaves it where it is in the room.</summary>
        public virtual void ChangeParent(bool isParented)
        {
            // Detaching goes to m_detachedParent, or else to the anchor's root. Anchor is read
            // here only when needed, and whatever parent it sees on its first read becomes the
            // anchor for good.
            var parent = isParented ? Anchor : (m_detachedParent != null ? m_detachedParent : Anchor?.root);
            // Passing true keeps the pop-up where it is in the world, so only its local values
            // change.
            transform.SetParent(parent, true);
        }

        /// <summary>Moves the pop-up back to its place on the anchor.</summary>
        public virtual void ResetPopUp(bool instant)
            => SetTransformValues(m_homePosition, m_homeRotation, m_homeScale, null, instant);

        public virtual Task Reset(bool instant, bool closeOnReset)
        {
            ResetPopUp(instant);
            // When closeOnReset is true the pop-up is hidden; when false it is shown, even if it
            // was hidden before.
            Toggle(!closeOnReset);
            return Task.CompletedTask;
        }

        protected void SetTransformValues(Vector3 localPosition, Quaternion localRotation, Vector3 localScale, Action onComplete, bool instant)
        {
            // Any earlier move is killed first so two sequences never drive the transform at once.
            // A killed sequence does not call its onComplete.
            m_move?.Kill();
            if (instant)
            {
                transform.localPosition = localPosition;
                transform.localRotation = localRotation;
                transform.localScale = localScale;
                onComplete?.Invoke();
                return;
            }

            // The three tweens are joined, so position, rotation and scale all run together over
            // m_moveDuration, which is 0.3 s by default.
            m_move = DOTween.Sequence()
                .Join(transform.DOLocalMove(localPosition, m_moveDuration))
                .Join(transform.DOLocalRotateQuaternion(localRotation, m_moveDuration))
                .Join(transform.DOScale(localScale, m_moveDuration))
                .OnComplete(() => onComplete?.Invoke());
        }
    }
}
