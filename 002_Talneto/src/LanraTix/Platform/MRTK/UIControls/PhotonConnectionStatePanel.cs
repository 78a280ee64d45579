/*
 * Shows a running log of connection attempts reported by the connection service, with a cancel
 * button that interrupts the active attempt. Each state change builds a timestamped line for
 * AddTextToQueue, which spaces lines at least half a second apart and moves the previous line into
 * the retired text. LateUpdate rebuilds the label every frame from the retired lines plus the
 * active one. The panel scales and fades in while an attempt runs and out once it ends, with one
 * DOTween sequence at a time.
 */
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Utils;
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Platform.MRTK.UIControls
{
    public class PhotonConnectionStatePanel : MonoBehaviour
    {
        /// <summary>
        /// Pairs a character count with a game time; once Time.time passes that time, UpdateText
        /// strips that many characters from the start of the retired text and drops the entry.
        /// </summary>
        public class AnimatedRemove
        {
            public int CharCount;
            public float Time;

            public AnimatedRemove(int charCount, float time)
            {
                CharCount = charCount;
                Time = time;
            }
        }

        [SerializeField]
        private Transform m_panelTransform;
        [SerializeField]
        private TextMeshProUGUI m_text;
        [SerializeField]
        private Button m_cancelButton;
        [SerializeField]
        private CanvasGroup m_canvasGroup;

        [SerializeField]
        private LayoutGroup m_layout;
        private IPhotonConnectionService m_photonConnect;
        private IDisplayStringSettings m_displayStrings;

        private PhotonConnectionAttempt m_activeAttempt;

        /// <summary>
        /// Game time at which the most recently queued line becomes active; it spaces new lines and
        /// lengthens the close delay.
        /// </summary>
        private float m_nextAppearTime;

        private bool m_open = false;

        /// <summary>
        /// Start time of the shown attempt; while it is in the future and no elapsed time is shown,
        /// UpdateText appends a countdown.
        /// </summary>
        private float m_showTimeStart = -1;

        private string m_activeText;
        private string m_oldText;
        private List<AnimatedRemove> m_removeChars = new List<AnimatedRemove>();
        private float m_textInterval = 0.5f;
        /// <summary>
        /// True while the active line shows seconds since the last state update; m_lastTime keeps
        /// the last shown value so it is frozen into the retired text.
        /// </summary>
        private bool m_showTime = false;
        private string m_lastTime = "";
        private Sequence m_sequence;

        private void Awake()
        {
            m_photonConnect = ServiceContainer.Instance.GetService<IPhotonConnectionService>();
            m_displayStrings = ServiceContainer.Instance.GetService<IDisplayStringSettings>();
            // The serialized layout is replaced by the LayoutGroup on the text's parent, which
            // UpdateText toggles to force a relayout.
            m_layout = m_text.rectTransform.parent.GetComponent<LayoutGroup>();
            AddListeners();
            m_open = true;
            // Starts a delayed close, then replays the current attempt so a connection already in
            // progress is shown and reopens the panel.
            Close(2f);
            OnConnectionStateChange(m_photonConnect.ConnectionAttempt);
        }

        private void AddListeners()
        {
            m_photonConnect.OnConnectionChange += OnConnectionStateChange;

            m_cancelButton.onClick.AddListener(() =>
            {
                m_photonConnect.InterruptActiveAttempt();
            });
        }

        private void RemoveListeners()
        {
            m_photonConnect.OnConnectionChange -= OnConnectionStateChange;
            m_cancelButton.onClick.RemoveAllListeners();
        }

        private void LateUpdate()
        {
            UpdateText();
        }

        private string GetConnectionTypeText(AttemptType type)
        {
            switch (type)
            {
                case AttemptType.Connect: return m_displayStrings.ConnectionDescriptions.Connecting;
                case AttemptType.Reconnect: return m_displayStrings.ConnectionDescriptions.Reconnecting;
                case AttemptType.EnsureLobbyConnection: return m_displayStrings.ConnectionDescriptions.Checking;
            }

            return m_displayStrings.ConnectionDescriptions.Connecting;
        }

        private void OnConnectionStateChange(PhotonConnectionAttempt attempt)
        {
            // One second normally; if a queued line is still waiting, the time until it appears
            // plus two seconds. At Time.time 10 with m_nextAppearTime 10.5 the delay is 2.5.
            float delay = 1;

            if (m_nextAppearTime > Time.time)
            {
                delay = (m_nextAppearTime + 2 - Time.time);
            }

            if (attempt == null)
            {
                Close(delay);
                return;
            }

            var state = attempt.State;

            string message = attempt.Message;

            string startText = string.Format("[{0:HH:mm:ss}]:{1}", System.DateTime.Now, GetConnectionTypeText(attempt.Type));
            string outputText = string.Empty;
            // A finished attempt shows Success plus a newline, or Failed; an unfinished one shows
            // its state description after an ellipsis.
            if (attempt.IsFinished)
            {
                outputText = GetConnectionResult(attempt) ?? "";
                if (attempt.Success)
                {
                    outputText += "\n";
                }
            }
            else
            {
                outputText = "... " + GetConnectionString(state);
            }

            m_activeAttempt = attempt;

            DebugTools.Log($"Type: {attempt.Type}, state: {state} - finished:{attempt.IsFinished}");

            if (!string.IsNullOrEmpty(message))
            {
                message = "[" + message + "]";
            }

            // Only state None shows a live elapsed counter; the start time lets other states show
            // a countdown.
            AddTextToQueue(startText + " " + outputText + " " + message, DoShowTime(state), attempt.StartTime);

            // Finished or interrupted attempts close the panel; others open it, which does nothing
            // when it is already open.
            if (attempt.IsFinished || attempt.IsInterrupted)
            {
                Close(delay);
                return;
            }

            Open(2f);
        }

        private bool DoShowTime(DescriptiveConnectionState state)
        {

            if (state == DescriptiveConnectionState.None)
            {
                return true;
            }

            return false;
        }

        private string GetConnectionString(DescriptiveConnectionState state)
        {
            switch (state)
            {
                case DescriptiveConnectionState.ReconnectingServices: return m_displayStrings.ConnectionDescriptions.ReconnectingServices ?? "";
                case DescriptiveConnectionState.ServicesReconnected: return m_displayStrings.ConnectionDescriptions.ServicesReconnected ?? "";
                case DescriptiveConnectionState.ReconnectStartCountdown: return m_displayStrings.ConnectionDescriptions.ReconnectionCountdown ?? "";
                case DescriptiveConnectionState.AttemptLobbyConnection: return m_displayStrings.ConnectionDescriptions.ConnectingToLobby ?? "";
                case DescriptiveConnectionState.AttemptMasterConnection: return m_displayStrings.ConnectionDescriptions.ConnectingToMaster ?? "";
                case DescriptiveConnectionState.AttemptRoomConnection: return m_displayStrings.ConnectionDescriptions.ConnectingToRoom ?? "";
                case DescriptiveConnectionState.RoomJoined: return m_displayStrings.ConnectionDescriptions.JoinedRoom ?? "";
                case DescriptiveConnectionState.Fail: return m_displayStrings.ConnectionDescriptions.FailedRoomConnecton ?? "";
                case DescriptiveConnectionState.AttemptLeaveRoom: return m_displayStrings.ConnectionDescriptions.LeavingRoom ?? "";
                case DescriptiveConnectionState.RoomExited: return m_displayStrings.ConnectionDescriptions.RoomExit ?? "";
                case DescriptiveConnectionState.Disconnected: return m_displayStrings.ConnectionDescriptions.Disconnected ?? "";
                case DescriptiveConnectionState.Interrupted: return m_displayStrings.ConnectionDescriptions.Interrupted ?? "";
            }

            return "";
        }

        private string GetConnectionResult(PhotonConnectionAttempt attempt)
        {
            if (attempt.Success)
            {
                return "Success";
            }

            return "Failed";
        }




        private string GetConnectionFinishedState(PhotonConnectionAttempt attempt)
        {
            if (attempt.IsFinished)
            {
                return "Finished";
            }

            return "Busy";
        }

        private async void AddTextToQueue(string text, bool includeTime = false, float showTimeStart = -1)
        {
            // Each line gets a slot at least m_textInterval after both now and the previous slot:
            // two calls at Time.time 10 get 10.5 and 11.0. The slot is claimed before awaiting, so
            // later calls queue behind it.
            float showTime = Mathf.Max(m_nextAppearTime + m_textInterval, Time.time + m_textInterval);
            m_nextAppearTime = showTime;

            // Polls every 0.2 seconds, so a line can appear up to about that much after its slot;
            // callers of this async void method do not wait.
            while (showTime > Time.time)
            {
                await TaskUtils.WaitTime(0.2f);
            }

            string newOldLine = "\n" + m_activeText;

            m_oldText += newOldLine;

            if (m_showTime)
            {
                m_oldText += m_lastTime;
            }

            m_showTimeStart = showTimeStart;
            m_activeText = text;
            m_showTime = includeTime;
        }

        private void UpdateText()
        {
            string text = m_oldText + "\n" + m_activeText;

            if (m_activeAttempt != null)
            {
                if (m_showTime)
                {

                    m_lastTime = string.Format($"{Time.time - m_photonConnect.LastStateUpdateTime:F1}");
                    text += (" " + m_lastTime);
                }
                else
                {
                    if (m_showTimeStart > Time.time)
                    {
                        text += (string.Format($" Starting in: {m_showTimeStart + 0.2f - Time.time:F1}"));
                    }
                }
            }


            // Trimming runs after the label text was built, so it shows from the next frame; a
            // CharCount longer than the retired text makes Remove throw.
            for (int i = 0; i < m_removeChars.Count; i++)
            {
                if (m_removeChars[i].Time < Time.time)
                {
                    m_oldText = m_oldText.Remove(0, m_removeChars[i].CharCount);

                }
            }

            m_removeChars.RemoveAll((AnimatedRemove x) => x.Time < Time.time);

            m_text.text = text;

            //force refresh of layout
            m_layout.gameObject.SetActive(false);
            m_layout.gameObject.SetActive(true);
            m_layout.CalculateLayoutInputVertical();
        }

        public void CreateFloatTextFX(string Text)
        {

        }

        private void Close(float delay = 2f)
        {
            // Interaction is cut at once, not after the fade. After the delay the panel fades out
            // over 0.5 s, squashes to (0.8, 0.2, 0.1) over 0.4 s and shrinks to zero over 0.3 s.
            m_open = false;
            m_sequence?.Complete();
            SetInteractions(false);

            m_sequence = DOTween.Sequence();
            m_sequence.SetDelay(delay);
            m_sequence.Append(m_canvasGroup.DOFade(0, 0.5f));
            m_sequence.Append(m_panelTransform.DOScale(new Vector3(0.8f, 0.2f, 0.1f), 0.4f));
            m_sequence.Append(m_panelTransform.DOScale(Vector3.zero, 0.3f));
        }

        private void Open(float delay = 2f)
        {
            // Repeated opens are ignored until Close clears m_open, so each state change does not
            // restart the animation.
            if (m_open)
            {
                return;
            }

            m_open = true;

            m_sequence?.Complete();
            m_sequence = DOTween.Sequence();
            m_sequence.SetDelay(delay);

            // The fade-in is joined to the second scale step, and interaction returns only when
            // the whole sequence ends.
            m_sequence.Append(m_panelTransform.DOScale(new Vector3(0.8f, 0.2f, 0.1f), 0.35f));
            m_sequence.Append(m_panelTransform.DOScale(Vector3.one, 0.35f));
            m_sequence.Join(m_canvasGroup.DOFade(1f, 0.5f));
            m_sequence.AppendCallback(() =>
            {
                SetInteractions(true);
            });
        }

        private void SetInteractions(bool enable)
        {
            m_canvasGroup.interactable = enable;
            m_canvasGroup.blocksRaycasts = enable;
        }

        private void OnDestroy()
        {
            RemoveListeners();
        }
    }
}
