/*
 * Controls playback of time-step animations on a selected ITimeAnimationPlayer. The shared
 * playback state lives in a project view model and is written through m_connection. On the master
 * client, Update drives Tick, which moves a normalized time in [0,1] either smoothly or one step
 * at a time. Every setter returns early unless setForCollab is true. Changes to the view model's
 * properties are raised again as this tool's events. OnProjectLoad must run InitViewModel before
 * any setter can reach the connection, and OnProjectClose stops ticking.
 */
using Talneto.LanraTix.Platform.Systems.TimeAnimations.Interfaces;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Geology.MRTK.Tools;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Utils;
using Photon.Pun;
using UnityEngine;
using Zenject;
using DebugTools = Talneto.LanraTix.Platform.Unity.Utils.DebugTools;
using System.ComponentModel;
 

#nullable enable
namespace Assets.Talneto.LanraTix.Platform.Unity.UIControl.Tools
{
    public class TimeStepAnimationTool : ToolBase, IProjectLoadHandler, 
    IProjectHandler, 
    IProjectCloseHandler
    {
        /// <summary>
        /// Carries every playback write to the shared view model. If it is not assigned in the
        /// inspector, InitViewModel adds one to this GameObject.
        /// </summary>
        [SerializeField] TimeStepAnimationToolViewModelConnection m_connection;

        protected ISelectHoverService m_selectionService;
        protected IProjectService m_projectService;
        protected IProjectLoadAndCloseEventsService m_loadAndClose;
        protected IPresentationSetupService m_presentationSetupService;
        protected ITimeStepAnimationToolPanelUsersService m_panelOpenService;
       
        BZProjectFactory m_bZProjectFactory;
        protected TimeStepAnimationToolViewModel m_toolViewModel;

        protected GameObject m_selectedObject;
        protected ITimeAnimationPlayer m_activePlayer;

        /// <summary>
        /// Both are null until a player is chosen through a click, SetPlayerById or SetPlayer.
        /// </summary>
        public ITimeAnimation ActiveAnimation => ActivePlayer?.ActiveAnimation;
        public ITimeAnimationPlayer ActivePlayer => m_activePlayer;

        public float MaxStepsPerSecond { get; private set; } = 1f; // One per second full speed
        public float MinStepsPerSecond { get; private set; } = 0.2f; // One every 5s

        public bool Interpolate { get; private set; } = true;

        /// <summary>
        /// When true, clicking an object makes its animation player, or its parent's, the active
        /// one.
        /// </summary>
        [NonSerialized]public bool ChangeTargetOnSelection;

        public event System.Action<ITimeAnimationPlayer> OnPlayerChanged;
        public event System.Action<ITimeAnimation> OnAnimationChanged;
        public event System.Action<float> OnPlayBackTimeChanged;
        public event System.Action<float> OnPlayBackSpeedChanged;
        public event System.Action<bool> OnPlayChanged;
        public event System.Action<bool> OnPlayForwardChanged;
        public event System.Action<bool> OnLoopChanged;

        /// <summary>
        /// These read the view model and fall back to defaults until InitViewModel has assigned it
        /// on project load.
        /// </summary>
        public float PlayBackTime => m_toolViewModel?.PlayBackTime ?? 0;
        public float PlayBackSpeedNormalized => m_toolViewModel?.PlayBackSpeed ?? 0;
        public bool IsLooping => m_toolViewModel?.IsLooping ?? false;
        public bool IsPlayingForwards => m_toolViewModel?.IsPlayingForwards ?? true;
        public bool IsPlaying => m_toolViewModel?.IsPlaying ?? false;
        /// <summary>
        /// Countdown in seconds used only by stepped, non-interpolated playback. Tick resets it to
        /// a full step duration while paused.
        /// </summary>
        private float m_timeToNextStep;
        /// <summary>
        /// Set by project load and cleared by project close. Tick does nothing while it is false.
        /// </summary>
        private bool m_projectOpen;

        public int ProjectLoadCallbackIndex => 0;

        public int ProjectCloseCallbackIndex => 0;

        /// <summary>
        /// Is -1 when there is no player, animation or step list, which makes LastStepIndex -2.
        /// </summary>
        public int GetStepCount => m_activePlayer?.ActiveAnimation?.GetSteps()?.Count() ?? -1;

        public int LastStepIndex => GetStepCount - 1;

        [Inject]
        public void Construct(ISelectHoverService selectionService, IProjectService projectService, IProjectLoadAndCloseEventsService loadAndCloseService, IPresentationSetupService presentationSetupService, ITimeStepAnimationToolPanelUsersService panelOpenService, BZProjectFactory bZProjectFactory)
        {
            m_selectionService = selectionService;
            m_projectService = projectService;
            m_loadAndClose = loadAndCloseService;
            m_presentationSetupService = presentationSetupService;
            m_panelOpenService = panelOpenService;
            m_bZProjectFactory = bZProjectFactory;
        }

        public override void Awake()
        {
            base.Awake();
            m_selectionService.OnObjectClicked += OnObjectClicked;
            m_presentationSetupService.StepSelected += OnStepSelected;
            m_panelOpenService.OnUsersChanged+=OnPanelUsersChanged;
            // Applies the current panel users at once, so a state that already has no users stops
            // playback without waiting for a change event.
            OnPanelUsersChanged(m_panelOpenService.ActiveUsers);
        }

        protected void OnPanelUsersChanged(HashSet<string> users){
            // Only the master client stops playback when nobody has the panel open, so a single
            // peer issues the stop.
            if (users.Count == 0 && PhotonNetwork.IsMasterClient)
            {
                SetPlaying(false, true);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            m_selectionService.OnObjectClicked -= OnObjectClicked;
            m_presentationSetupService.StepSelected -= OnStepSelected;
            m_panelOpenService.OnUsersChanged-=OnPanelUsersChanged;
            m_loadAndClose.UnRegister(this);
        }

        public void Update()
        {
             // Only the master client advances time, so several peers do not each push their own
             // playback time.
             if (PhotonNetwork.IsMasterClient)
             {
                Tick();
             }
        }

        /// <summary>
        /// Stops playback, waits 0.2 s, then writes the current PlayBackTime again so the active
        /// player is set back to the shared time.
        /// </summary>
        async void OnStepSelected(PresentationRoomState obj)
        {
            if (PhotonNetwork.IsMasterClient)
            {
                SetPlaying(false, true);
            
                await TaskUtils.WaitTime(0.2f);
                SetPlayTime(PlayBackTime, true);
            }
        }

        public float GetSpeedInSeconds()
        {
            // Maps normalized speed linearly onto steps per second and inverts it to get seconds
            // per step. Speed 0 gives 1/0.2 = 5 s, 1 gives 1 s, and 0.5 gives 1/0.6 ≈ 1.67 s.
            return 1.0f / Mathf.Lerp(MinStepsPerSecond, MaxStepsPerSecond, PlayBackSpeedNormalized);
        }

        public void Tick()
        {
            if (!m_projectOpen)
            {
                return;
            }
            if (!IsPlaying)
            {
                // Keeps the countdown full while paused, so resuming waits one whole step before
                // the first jump.
                m_timeToNextStep = GetSpeedInSeconds();
                return;
            }
            float nextValue = PlayBackTime;
            if (Interpolate)
            {
                var stepSize = TimeAnimationUtil.GetStepSize(GetStepCount);
                var direction = Time.deltaTime * (IsPlayingForwards ? 1 : -1);
                // Advances one step's share of normalized time per step duration, scaled by frame
                // time and signed by direction. For example, a step size of 0.25 at 2 s per step
                // and dt 0.02 moves 0.25 / 2 * 0.02 = 0.0025 per frame.
                nextValue = (PlayBackTime + ((stepSize / GetSpeedInSeconds()) * direction));
                SetPlayTime(nextValue, true);
            }
            else
            {
                // Stepped mode jumps a whole step each time the countdown passes zero, then
                // refills it. NextStep wraps from the last step to the first through SetStep's
                // modulo.
                m_timeToNextStep -= Time.deltaTime;
                if (m_timeToNextStep < 0)
                {
                    if (!Interpolate)
                    {
                        NextStep();
                    }
                    m_timeToNextStep = GetSpeedInSeconds();
                }
            }

            // nextValue is the unclamped result, so an overshoot past 1 is still seen even though
            // SetPlayTime clamped the stored time. Looping restarts at 0, otherwise playback stops
            // at the end.
            if (nextValue > 1)
            {
                if (IsLooping)
                {
                    SetPlayTime(0f, true);
                }
                else
                {
                    SetPlaying(false, true);
                }
            }

            // The start boundary is checked only while playing backwards. Looping jumps to 1,
            // otherwise playback stops.
            if (nextValue < 0 && !IsPlayingForwards)
            {
                if (IsLooping)
                {
                   SetPlayTime(1f, true);
                }
                else
                {
                    SetPlaying(false, true);
                }
            }
        }

        private void OnObjectClicked(HitEventData hitData)
        {
            if (!ChangeTargetOnSelection) return;

            // The clicked object is recorded even when it is null or has no player.
            m_selectedObject = hitData?.TargetObject;
            if (hitData?.TargetObject == null)
            {
                return;
            }
            // Looks for the player on the clicked object first, then on its direct parent. If
            // neither has one, SetPlayer receives null and clears any active player.
            var player = hitData.TargetObject.GetComponent<ITimeAnimationPlayer>();
            if (player == null)
            {
                player = hitData.TargetObject?.transform.parent?.GetComponent<ITimeAnimationPlayer>();
            }
            
            SetPlayer(player, true);
        }

        /// <summary>
        /// Replaced on every effective SetPlayer call, which cancels a pending SetPlayerById lookup
        /// so an older request cannot override a newer choice.
        /// </summary>
        CancellationTokenSource m_setPlayerTokenSource = new CancellationTokenSource();
        public async void SetPlayerById(string playerId, bool setForCollab = false)
        {
            // An empty id clears the player without publishing the change.
            if (string.IsNullOrEmpty(playerId))
            {
                SetPlayer(null);
                return;
            }
            var itemViewModel = m_projectService.ProjectViewModel.GetViewModel(playerId);
            GameObject go = null;
            var token = m_setPlayerTokenSource.Token;
            // Polls until a GameObject exists for the item's view model, capturing it in go.
            // Cancellation means another player was set meanwhile, so this result is dropped.
            await TaskUtils.WaitUntil(() => 
                (go = m_projectService.GameObjectLookUp.GetGameObjectWithViewModel(itemViewModel)) != null
                , 200, 300, token);

            if (token.IsCancellationRequested)
            {
                return;
            }

            // As with clicks, the player is taken from the object or its parent. If go is still
            // null, the active player is cleared.
            var player = go?.GetComponent<ITimeAnimationPlayer>();
            if (player == null)
            {
                player = go?.transform.parent?.GetComponent<ITimeAnimationPlayer>();
            }
            SetPlayer(player, setForCollab);
        }

        public void SetPlaybackSpeed(float playBackSpeed, bool setForCollab = false)
        {
            // These setters only publish through the connection. The matching getters read the
            // value back from the view model, not from the arguments.
            if (!setForCollab) return;
            m_connection.SetPlaybackSpeed(playBackSpeed);
        }

        public void SetLooping(bool loop, bool setForCollab = false)
        {
            if (!setForCollab) return;
            m_connection.SetLoop(loop);
        }

        public void SetPlayforwards(bool playForwards, bool setForCollab = false)
        {
            if (!setForCollab) return;
            m_connection.SetPlayForward(playForwards);
        }

        public void SetPlaying(bool isPlaying, bool setForCollab = false)
        {
            if (!setForCollab) return;
            if (m_connection != null)
            {
                m_connection.SetIsPlaying(isPlaying);
            }

            // Starting forward playback at or past the end rewinds to 0 first, so play does not
            // stop at once.
            if (IsPlayingForwards && isPlaying && PlayBackTime >= 1f)
            {
                SetPlayTime(0f, setForCollab);
            }
        }

        public void SetPlayTime(float normalizedTime, bool setForCollab=false)
        {
            if (!setForCollab) return;

            // Clamps into [0,1], so 1.3 is stored as 1. The clamped time goes to the connection
            // even when no player exists.
            normalizedTime = Mathf.Clamp01(normalizedTime);
            m_connection.SetPlaybackTime(normalizedTime);
            if (m_activePlayer == null){
                DebugTools.Log($" no player, cannot set time in player!");
                return; 
            }
            m_activePlayer.SetTimeAsController(normalizedTime);

        }

        void SetPlayTimeWithoutNotify(float value)
        {
            SetPlayTime(value, false);
        }

        void SetPlayer(ITimeAnimationPlayer player, bool setForCollab = false)
        {
            // Setting the same player again is a no-op and does not cancel a pending lookup.
            if (player == m_activePlayer) return;
            m_setPlayerTokenSource.Cancel();
            m_setPlayerTokenSource = new CancellationTokenSource();
            if (m_activePlayer != null)
            {
                // Moves the OnTimeChanged subscription from the old player to the new one.
                m_activePlayer.OnTimeChanged -= SetPlayTimeWithoutNotify;
            }
            if (player != null)
            {
                player.OnTimeChanged += SetPlayTimeWithoutNotify;
            }
           
            m_activePlayer = player;
            OnPlayerChanged?.Invoke(player);
            if (setForCollab)
            {
                m_connection.SetPlayer(m_activePlayer);
            }

            // After switching, the tool takes the new player's own time and reloads that player's
            // current animation, published only when setForCollab is true.
            SetPlayTimeWithoutNotify(m_activePlayer?.AnimationTime ?? 0f);
            LoadAnimation(m_activePlayer?.ActiveAnimation, setForCollab); // reload animation based on new player
            
        }

        public void SetAnimationById(string animationId, bool setForCollab = false)
        {
            if (m_activePlayer == null){
                DebugTools.Log($" no player, cannot set animation!");
                return; 
            }
            DebugTools.Log("Set animation by id: "+animationId);
            m_activePlayer.GetAnimations();
            // An unknown id yields null, which clears the animation.
            var animation = m_activePlayer.GetAnimations().FirstOrDefault(x => x.Id == animationId);
            LoadAnimation(animation, setForCollab);
        }

        public void LoadAnimation(int index, bool setForCollab = true)
        {
            // A negative index clears the animation. An index past the end makes ElementAt throw.
            // Unlike the other setters, this overload publishes by default.
            if (index < 0)
            {
                LoadAnimation((ITimeAnimation)null, setForCollab);
                return;
            }
            LoadAnimation(m_activePlayer?.GetAnimations().ElementAt(index), setForCollab);
        }

        public async void LoadAnimation(ITimeAnimation animation, bool setForCollab = false)
        {
            if (ActivePlayer == null)
            {
                DebugTools.Log($"no player: {animation?.Id}");
                return;
            }
            // A local-only change calls SetAnimation. A collaborative change uses
            // SetAnimationAsController and also sends the animation through the connection.
            if (!setForCollab) ActivePlayer.SetAnimation(animation);
            else
            {
                ActivePlayer.SetAnimationAsController(animation);
                m_connection.SetAnimation(animation);
            }

            OnAnimationChanged?.Invoke(animation);
            // The change event fires before Prepare completes.
            await ActivePlayer.Prepare();
        }

        public void SetStep(int stepIndex, bool setForCollab = true)
        {
            if (m_activePlayer == null){
                DebugTools.Log($" no player, cannot set step!");
            }

            // Indices past the end wrap around. With 5 steps, index 5 gives 5 % 5 = 0, the first
            // step.
            if (stepIndex >= GetStepCount)
            {
                stepIndex = stepIndex % GetStepCount;
            }

            // Negative indices count back from the end. Index -1 gives 0, then 0 % 5 = 0, then 4 -
            // 0 = 4, the last step of 5.
            if (stepIndex < 0)
            {
                stepIndex += 1;
                stepIndex = Math.Abs(stepIndex) % GetStepCount;
                stepIndex = LastStepIndex - stepIndex;
            }

            // Step i maps to i / (n-1), so the first step is at 0 and the last at 1. With 5 steps,
            // index 2 gives 2/4 = 0.5. A single step gives 0.
            var normalisedTime = LastStepIndex != 0 ? (float)stepIndex / LastStepIndex : 0f;
            
            SetPlayTime(normalisedTime, setForCollab);
        }

        public float TimeInCurrentStep()
        {
            return TimeAnimationUtil.GetNormalizedTimeInStep(PlayBackTime, GetStepCount);
        }

        public ITimeStep GetActiveStep()
        {
            // Returns null without a player or animation.
            return m_activePlayer?.ActiveAnimation?.GetSteps().ElementAt(GetActiveStepIndex());
        }

        public ITimeStep GetActiveStepForTime(float time)
        {
            return m_activePlayer?.ActiveAnimation?.GetSteps()?.ElementAt(TimeAnimationUtil.GetStepIndex(time, GetStepCount));
        }

        public int GetActiveStepIndex()
        {
            if (m_activePlayer == null)
            {
                // Returns -1 without a player. Otherwise it maps the player's own AnimationTime,
                // not the view model's PlayBackTime, to a step index.
                return -1;
            }
            return TimeAnimationUtil.GetStepIndex(m_activePlayer.AnimationTime, GetStepCount);
        }

        public void NextStep()
        {
            // From the last step, index n wraps to 0 in SetStep.
            SetStep(GetActiveStepIndex() + 1, true);
        }

        public void PreviousStep()
        {
            if (m_activePlayer == null){
                DebugTools.Log($" no player, cannot set step!");
                return;
            }
            // When playback sits on a step start (fraction below 0.001), it moves one step back.
            // Otherwise it snaps to the start of the current step. An unfloored 2.0 gives step 1,
            // 2.4 gives step 2, and 0.0 gives -1, which SetStep turns into the last step.
            var unfloor = TimeAnimationUtil.GetStepIndexUnfloored(m_activePlayer.AnimationTime, GetStepCount);
            var floor = GetActiveStepIndex();
            if (unfloor % 1 < 0.001f)
            {
                floor--;
            }
            SetStep(floor, true);
        }

        public void OnProjectClose()
        {
            // Clearing m_projectOpen makes Tick return at once until the next load.
            ToggleTool(false);
            m_projectOpen = false;
        }
        
        public  void OnProjectLoad()
        {
            // Unity's overloaded equality reports a destroyed component as null, so a callback
            // that arrives after destruction exits here.
            if (this == null)
            {
                DebugTools.LogError($" Animation tool has been destroyed, should not see this message. ");
                return;
            }
            
            m_projectOpen = true;
             InitViewModel();
        }

        public void InitViewModel()
        {
            // Reuses the project's existing tool view model if one exists. Otherwise it adds an
            // item with a fixed id and fetches the view model created for it by that id.
            var item = m_projectService?.ProjectViewModel?.ItemViewModels?.OfType<TimeStepAnimationToolViewModel>()
                .FirstOrDefault();

            if (item == null)
            {
                var guid = "TimeStepAnimationToolId";
                var timelineAnimationItem =
                    new TimeStepAnimationToolViewModel.TimeStepAnimationToolItem(new ItemId(guid))
                        { Name = "TimeStepAnimationTool" };
                m_projectService.ProjectViewModel.Item.Add(timelineAnimationItem);
                m_toolViewModel =
                    (TimeStepAnimationToolViewModel)m_projectService.ProjectViewModel.GetViewModel(guid);
            }
            else
            {
                m_toolViewModel = item;
            }
            if (this.m_connection == null)
            {
                this.m_connection = m_bZProjectFactory.AddComponent<TimeStepAnimationToolViewModelConnection>(this.gameObject);
            }
            // Binds the connection to the view model and this tool before listening for property
            // changes, which re-raise this tool's events.
            this.m_connection.ViewModel = m_toolViewModel;
            this.m_connection.SetTimeTool(this);
            m_toolViewModel.PropertyChanged += OnViewModelChanged;
        }

        void OnViewModelChanged(object sender, PropertyChangedEventArgs args)
        {
            // Not using actual arg data, so cast it away.
            var viewModel = (TimeStepAnimationToolViewModel)sender;

            // Each recognized property raises its event with the tool's getter value. Names that
            // are not listed map to null and are ignored.
            var action = args.PropertyName switch
            {
                nameof(TimeStepAnimationToolViewModel.PlayBackTime) => () => OnPlayBackTimeChanged?.Invoke(PlayBackTime),
                nameof(TimeStepAnimationToolViewModel.PlayBackSpeed) => () => OnPlayBackSpeedChanged?.Invoke(PlayBackSpeedNormalized),
                nameof(TimeStepAnimationToolViewModel.IsLooping) => () => OnLoopChanged?.Invoke(IsLooping),
                nameof(TimeStepAnimationToolViewModel.IsPlaying) => () => OnPlayChanged?.Invoke(IsPlaying),
                nameof(TimeStepAnimationToolViewModel.IsPlayingForwards) => () => OnPlayForwardChanged?.Invoke(IsPlayingForwards),
                nameof(TimeStepAnimationToolViewModel.PlayerTargetId) => () => OnPlayerChanged?.Invoke(ActivePlayer),
                nameof(TimeStepAnimationToolViewModel.PlayerAnimationId) => () => OnAnimationChanged?.Invoke(ActiveAnimation),
                _ => (Action)null
            };
            action?.Invoke();
        }
    }
}
