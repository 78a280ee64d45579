/*
 * Runs Photon PUN connection work (master server, lobby, room join, reconnect, leave and
 * disconnect) as a series of PhotonConnectionAttempt objects, with at most one held as active.
 * Each public entry point first looks for an unfinished active attempt of the same type; if one
 * exists, it waits on it and returns its Success instead of starting a duplicate. Otherwise it
 * registers a new attempt, runs a private polling routine, sets a final state and finishes the
 * attempt. The routines poll PhotonNetwork every m_tickInterval milliseconds against timeouts from
 * PhotonNetworkSettings, and stop when the attempt is interrupted or SetAttemptState returns
 * false. The last room name, options and lobby are stored so a reconnect can renew sign-in, reach
 * the master server and rejoin the same room, in that order.
 */
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Utils;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Services
{
    public class PhotonConnectionService : IPhotonConnectionService
    {
        /// <summary>
        /// Raised by DoReconnect after the master server is reached and just before the stored room
        /// is rejoined.
        /// </summary>
        public event Action OnBeforeRejoin;
        /// <summary>
        /// Raised by DoReconnect when the rejoin succeeded or Photon already reports being in a
        /// room. Listener exceptions are caught and logged there.
        /// </summary>
        public event Action OnAfterRejoin;
        /// <summary>
        /// Raised by WaitForRoomConnect as soon as Photon reports InRoom, before the room name is
        /// compared. It fires for first joins and for rejoins alike.
        /// </summary>
        public event Action OnJoinedRoom;
        /// <summary>
        /// Raised when an attempt becomes active, when its state actually changes, and when it
        /// finishes. Interrupted attempts raise no state-change events.
        /// </summary>
        public event Action<PhotonConnectionAttempt> OnConnectionChange;
        /// <summary>
        /// Raised only by InterruptActiveAttempt, and only when an unfinished attempt was actually
        /// interrupted.
        /// </summary>
        public event Action OnInterrupt;
        /// <summary>
        /// Raised after LeaveRoomAsync confirms the room was left and after Disconnect finishes
        /// polling. It is not raised when leaving times out.
        /// </summary>
        public event Action OnLeaveRoom;
    
        public PhotonConnectionAttempt ConnectionAttempt => m_activeAttempt;
        /// <summary>
        /// Time.time in seconds of the last SetAttemptState call. It is updated even when the state
        /// did not change.
        /// </summary>
        public float LastStateUpdateTime => m_lastUpdateTime;
        public bool InPhotonRoom => PhotonNetwork.InRoom;
        
        /// <summary>
        /// Polling interval in milliseconds, passed to Task.Delay. At 300, each wait loop checks
        /// Photon about three times a second.
        /// </summary>
        private int m_tickInterval = 300;
        /// <summary>
        /// Read by DoAwaitForNetwork and ValidateNetwork. When it is false, every wait loop and
        /// connect call fails.
        /// </summary>
        private bool m_isRunning = true;
        /// <summary>
        /// Every attempt ever passed to SetNewActiveAttempt, finished ones included, in start
        /// order. Nothing in this class removes entries.
        /// </summary>
        public List<PhotonConnectionAttempt> AllAttempts = new List<PhotonConnectionAttempt>();
        private PhotonNetworkSettings m_networkSettings;
        private UnityThreadHelperService m_threadHelper;
        private ISignInService m_signInService;
        /// <summary>
        /// Null before the first attempt and after ResetConnectionState. While it is null,
        /// SetAttemptState accepts any attempt.
        /// </summary>
        private PhotonConnectionAttempt m_activeAttempt;
        private ILanraTixCloudService m_lanraTixCloudService;
        private IDeviceSettingsService m_deviceSettingsService;
        /// <summary>
        /// The room name, options and lobby below are written by JoinOrCreateRoom before joining.
        /// DoReconnect reads them to rejoin the same room, even if that earlier join failed.
        /// </summary>
        private string m_lastRoomName;
        private RoomOptions m_lastRoomOptions;
        private TypedLobby m_lastLobby;
        private float m_lastUpdateTime;
        /// <summary>
        /// Set true only after JoinOrCreateRoom succeeds, and cleared at the start of
        /// LeaveRoomAsync. StartNewReconnectAttempt requires it, and DoEnsureMasterServerConnected
        /// only keeps retrying while it is true.
        /// </summary>
        private bool m_inRoom;


        public PhotonConnectionService(PhotonNetworkSettings networkSettings, ISignInService signInService,
            ILanraTixCloudService lanraTixCloudService, IDeviceSettingsService deviceSettingsService)
        {
            m_networkSettings = networkSettings;
            // The thread helper singleton is captured once here. GetAlreadyInProgressAttempt uses
            // it to wait for a running attempt.
            m_threadHelper = UnityThreadHelperService.Instance;
            m_signInService = signInService;
            m_lanraTixCloudService = lanraTixCloudService;
            m_deviceSettingsService = deviceSettingsService;
        }

        /// <summary>
        /// Returns false without touching the attempt when a different attempt is active; callers
        /// treat false as "abandon this routine". Otherwise it stores the message (null when none
        /// is given), the optional timeout, the new state and the update time. An interrupted
        /// attempt still has its state stored, but returns false and raises no event.
        /// </summary>
        private bool SetAttemptState(PhotonConnectionAttempt attempt, DescriptiveConnectionState state, string message = null, float timeOut = -1)
        {
            if (attempt != m_activeAttempt && m_activeAttempt != null)
            {
                Debug.LogError($" set state for an attempt that was note the active attempt: active done: {m_activeAttempt.IsFinished}");
                return false;
            }
            
            // The timeout is relative in seconds and is stored as an absolute Unity time. For
            // example, timeOut 5 at Time.time 100 stores 105. The default of -1 leaves any earlier
            // timeout in place.
            if (timeOut > 0)
            {
                attempt.SetTimeout(timeOut + Time.time);
            }
            attempt.Message = message;
            // Compared before the assignment below, so OnConnectionChange fires only on a real
            // transition. Setting the same state twice stays silent.
            var isChange = attempt.State != state;
            
            m_lastUpdateTime = Time.time;
            attempt.State = state;
            if (attempt.IsInterrupted)
            {
                return false;
            }
            
            if (isChange)
            {
                OnConnectionChange?.Invoke(attempt);
            }

            return true;
        }

        /// <summary>
        /// Always raises OnConnectionChange, even when the state is unchanged, so listeners see the
        /// finished flag. It always returns true.
        /// </summary>
        private bool FinishAttempt(PhotonConnectionAttempt attempt, bool success)
        {
            attempt.Finish(success);
            OnConnectionChange?.Invoke(attempt);
            return true;
        }
        /// <summary>
        /// An unfinished previous attempt is only logged here, not interrupted. Its routine stops
        /// at its next SetAttemptState call, which now returns false because it is no longer the
        /// active attempt.
        /// </summary>
        private PhotonConnectionAttempt SetNewActiveAttempt(PhotonConnectionAttempt attempt)
        {
            AllAttempts.Add(attempt);
            DebugTools.Log($"started new connection attempt: {attempt.State}");
            if (m_activeAttempt != null && !m_activeAttempt.IsFinished)
            {
                DebugTools.LogError($"started new attempt while old attempt was state: {m_activeAttempt.State} - interrupted {m_activeAttempt.IsInterrupted} - finished {m_activeAttempt.IsFinished}");
            }
            m_activeAttempt = attempt;
            OnConnectionChange?.Invoke(attempt);
            return attempt;
        }

        /// <summary>
        /// Returns false with no event when nothing is active or the active attempt is already
        /// finished. The interrupted attempt stays in m_activeAttempt until it is replaced or
        /// ResetConnectionState clears it.
        /// </summary>
        public bool InterruptActiveAttempt()
        {
            if (m_activeAttempt?.IsFinished ?? true)
            {
                return false;
            }

            m_activeAttempt.Interrupt();
            OnInterrupt?.Invoke();
            return true;
        }

        public async Task<bool> StartJoinAttempt(string roomName, RoomOptions roomOptions, TypedLobby lobby, string[] users)
        {
            // Only an unfinished attempt of the same Connect type is joined. An unfinished attempt
            // of another type is replaced by SetNewActiveAttempt below.
            var attempt = await GetAlreadyInProgressAttempt(AttemptType.Connect);
            if (attempt != null)
            {
                return attempt.Success;
            }

            attempt = SetNewActiveAttempt(new PhotonConnectionAttempt(AttemptType.Connect,
                DescriptiveConnectionState.AttemptRoomConnection));
            
            // JoinOrCreateRoom retries until it joins or the attempt is interrupted or replaced,
            // so this await can last indefinitely.
            var joinOrCreate = await JoinOrCreateRoom(attempt, roomName, roomOptions, lobby, users);
            var state = joinOrCreate
                ? DescriptiveConnectionState.RoomJoined
                : DescriptiveConnectionState.Fail;
            
            // If this attempt was replaced meanwhile, this call is rejected. FinishAttempt still
            // marks it finished with the join result.
            SetAttemptState(attempt, state);
            FinishAttempt(attempt, joinOrCreate);
            return joinOrCreate;
        }

        public async Task<bool> ReconnectToLastKnownRoom()
        {
            // A delay of 0 makes StartTime the current time, so DoReconnect starts without
            // waiting.
            return await StartNewReconnectAttempt(0);
        }

        public async Task<bool> ReconnectToLastKnownRoomWithCountdown()
        {
            // AutoReconnectCountdown is in seconds and is added to Time.time to give the attempt's
            // StartTime.
            return await StartNewReconnectAttempt(m_networkSettings.AutoReconnectCountdown);
        }

        /// <summary>
        /// The delay in seconds is added to Time.time to form StartTime, which DoReconnect waits
        /// for before doing anything.
        /// </summary>
        public async Task<bool> StartNewReconnectAttempt(float delay = -1)
        {
            // Reconnecting only happens after a successful join that has not since been left
            // through LeaveRoomAsync.
            if (!m_inRoom)
            {
                return false;
            }

            var attempt = await GetAlreadyInProgressAttempt(AttemptType.Reconnect);
            if (attempt != null)
            {
                return attempt.Success;
            }

            // Any other unfinished attempt, such as a stalled join, is interrupted so its polling
            // loop exits on its next check.
            InterruptActiveAttempt();
            var startTime = Time.time + delay;
            attempt = SetNewActiveAttempt(new PhotonConnectionAttempt(AttemptType.Reconnect,
                DescriptiveConnectionState.AttemptMasterConnection)
            {
                StartTime = startTime
            });
            
            var result = await DoReconnect(attempt);
            // The final state is RoomJoined whatever the result. Success or failure is carried by
            // the flag passed to FinishAttempt.
            SetAttemptState(attempt, DescriptiveConnectionState.RoomJoined);
            FinishAttempt(attempt, result);
            return result;
        }

        public async Task<bool> EnsureConnectedToLobby()
        {
            var attempt = await GetAlreadyInProgressAttempt(AttemptType.EnsureLobbyConnection);
            if (attempt != null)
            {
                return attempt.Success;
            }

            attempt = SetNewActiveAttempt(new PhotonConnectionAttempt(AttemptType.EnsureLobbyConnection,
                DescriptiveConnectionState.AttemptLobbyConnection));
            // The state equals the one the attempt was created with, so this normally raises no
            // event.
            if (!SetAttemptState(attempt, DescriptiveConnectionState.AttemptLobbyConnection))
            {
                return false;
            }
            
            // Returns true at once when Photon is already in a lobby. Otherwise it connects to the
            // master server and then joins the lobby.
            var result = await ConnectToLobby(attempt);
            
            SetAttemptState(attempt, DescriptiveConnectionState.AttemptLobbyConnection);
            FinishAttempt(attempt, result);
            return result;
        }

        public async Task<bool> EnsureConnectedToMaster()
        {
            var attempt = await GetAlreadyInProgressAttempt(AttemptType.EnsureConnection);
            if (attempt != null)
            {
                return attempt.Success;
            }

            attempt = SetNewActiveAttempt(new PhotonConnectionAttempt(AttemptType.EnsureConnection,
                DescriptiveConnectionState.AttemptMasterConnection));

            // Outside a room (m_inRoom false), the first failed connection ends the routine with
            // false instead of retrying.
            var result = await DoEnsureMasterServerConnected(attempt);
            
            SetAttemptState(attempt, DescriptiveConnectionState.AttemptMasterConnection);
            FinishAttempt(attempt, result);
            return result;
        }

        

        public async Task<bool> LeaveRoomAsync()
        {
            var attempt = await GetAlreadyInProgressAttempt(AttemptType.LeaveRoom);
            if (attempt != null)
            {
                return attempt.Success;
            }

            attempt = SetNewActiveAttempt(new PhotonConnectionAttempt(AttemptType.LeaveRoom,
                DescriptiveConnectionState.AttemptLeaveRoom));
            // Cleared before waiting, so a reconnect cannot start while the room is being left.
            m_inRoom = false;
            if (PhotonNetwork.InRoom)
            {
                // Photon's becomeInactive argument is false, so the client leaves the room instead
                // of staying as an inactive player.
                PhotonNetwork.LeaveRoom(false);
                DebugTools.Log("leave room called.");
            }
            else
            {
                DebugTools.Log($" Called leave room when not in a room.");
            }

            // LeaveRoomTimeout is in seconds. For example, a timeout of 10 at Time.time 50 gives
            // endTime 60, checked after each 300 ms delay.
            var timeout = m_networkSettings.LeaveRoomTimeout;
            var endTime = Time.time + timeout;
            while (PhotonNetwork.InRoom || PhotonNetwork.NetworkClientState == ClientState.Leaving)
            {
                DebugTools.Log("Still in room, leaving.");
                await Task.Delay(m_tickInterval);
                if (endTime < Time.time)
                {
                    DebugTools.LogError($" Leaving room could not be validated in set timeframe {timeout}");
                    SetAttemptState(attempt, DescriptiveConnectionState.RoomExited);
                    // On timeout, OnLeaveRoom is not raised and ResetConnectionState is not
                    // called, so the finished attempt stays active.
                    FinishAttempt(attempt, false);
                    return false;
                }
            }

            OnLeaveRoom?.Invoke();
            SetAttemptState(attempt, DescriptiveConnectionState.RoomExited);
            FinishAttempt(attempt, true);
            
            // Runs after FinishAttempt, so the interrupt inside it does nothing. It then clears
            // the active attempt and turns offline mode off.
            ResetConnectionState();
            
            DebugTools.Log("Leave room completed.");
            return true;
        }
        

        

        public async Task<bool> Disconnect()
        {
            var attempt = await GetAlreadyInProgressAttempt(AttemptType.Disconnect);
            if (attempt != null)
            {
                return attempt.Success;
            }

            attempt = SetNewActiveAttempt(new PhotonConnectionAttempt(AttemptType.Disconnect,
                DescriptiveConnectionState.Disconnected));
            
            if (PhotonNetwork.InRoom || PhotonNetwork.IsConnected)
            {
                PhotonNetwork.Disconnect();
                DebugTools.Log("Disconnected.");
            }

            // This wait has no timeout. It ends only once Photon is neither in a room nor leaving
            // or disconnecting.
            while (PhotonNetwork.InRoom ||
                   PhotonNetwork.NetworkClientState == ClientState.Leaving ||
                   PhotonNetwork.NetworkClientState == ClientState.Disconnecting)
            {
                DebugTools.Log("Disconnecting...");
                await Task.Delay(m_tickInterval);
            }

            OnLeaveRoom?.Invoke();
            SetAttemptState(attempt, DescriptiveConnectionState.Disconnected);
            FinishAttempt(attempt, true);
            
            ResetConnectionState();

            DebugTools.Log("Disconnect completed.");
            return true;
        }

        /// <summary>
        /// Works outside the attempt system and needs the client to already be in a lobby. It polls
        /// until the room list is filled or PollRoomInfoTimeout seconds pass, then returns the
        /// first entry whose name contains projectId, or null.
        /// </summary>
        public async Task<RoomInfo> GetRoomInfo(string projectId)
        {
            if (!PhotonNetwork.InLobby)
            {
                DebugTools.LogError($"Can only get lobby info while in lobby state! current {PhotonNetwork.NetworkClientState}");
                return null;
            }
            var startTime = Time.time;
            var timeOut = m_networkSettings.PollRoomInfoTimeout;
            var room = PhotonRoom.room;
            while (room.lastRoomInfo == null)
            {
                // True once the elapsed time exceeds the timeout. For example, with start 20 and
                // timeout 5, the loop gives up after Time.time passes 25.
                if (Time.time - timeOut > startTime)
                {
                    DebugTools.LogError("Photon lobby info get timed out.");
                    break;
                }

                await Task.Delay(m_tickInterval);
            }

            if (room.lastRoomInfo == null)
            {
                return null;
            }
            
            foreach (var roomInfo in room.lastRoomInfo)
            {
                // string.Contains does an ordinal, case-sensitive substring match, so a projectId
                // contained in several room names selects the first in list order.
                if (roomInfo != null && roomInfo.Name.Contains(projectId))
                {
                    return roomInfo;
                }
            }

            return null;
        }

        public void OnPhotonDisconnected(string message)
        {
        }

        private async Task<bool> JoinOrCreateRoom(PhotonConnectionAttempt attempt, string roomName, RoomOptions roomOptions, TypedLobby lobby, string[] users)
        {
            // Stored before any check, so a later reconnect targets this room even if this join
            // fails or is abandoned.
            m_lastRoomName = roomName;
            m_lastRoomOptions = roomOptions;
            m_lastLobby = lobby;
            
            if (!SetAttemptState(attempt, DescriptiveConnectionState.AttemptRoomConnection))
            {
                return false;
            }
            // Each failed join sets Fail with a 5 second timeout and waits 5 seconds on the
            // attempt's token before trying again. The loop ends only on success or when
            // SetAttemptState returns false.
            while (!await WaitForRoomConnect(attempt, roomName, roomOptions, lobby, users))
            {
                if (!SetAttemptState(attempt, DescriptiveConnectionState.Fail, null, 5))
                {
                    return false;
                }

                await TaskUtils.WaitTime(5, attempt.Token, true);
            }
            m_inRoom = true;
            return true;
        }

        private async Task<bool> ConnectToLobby(PhotonConnectionAttempt attempt)
        {
            // Already in a lobby means success, with no state changes on the attempt.
            if (PhotonNetwork.InLobby)
            {
                return true;
            }
            if (!SetAttemptState(attempt, DescriptiveConnectionState.AttemptMasterConnection))
            {
                return false;
            }
            
            if (!await DoEnsureMasterServerConnected(attempt))
            {
                return false;
            }

            if (!SetAttemptState(attempt, DescriptiveConnectionState.AttemptLobbyConnection))
            {
                return false;
            }
            // The lobby wait reuses JoinMasterServerTimeout as its deadline.
            if (!await WaitForLobbyConnect(attempt))
            {
                DebugTools.LogError($"Successfully joined masterserver, but not lobby...");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends a JoinOrCreateRoom request with users as Photon's expected users, then polls until
        /// Photon reports InRoom. It returns false at once if the request could not be sent, if the
        /// attempt is interrupted, or if DoAwaitForNetwork fails by deadline, network or offline
        /// mode.
        /// </summary>
        private async Task<bool> WaitForRoomConnect(PhotonConnectionAttempt attempt, string roomName,
            RoomOptions roomOptions, TypedLobby lobby, string[] users)
        {
            var success = PhotonNetwork.JoinOrCreateRoom(roomName, roomOptions, lobby, users);
            if (!success)
            {
                return false;
            }
            
            // JoinRoomTimeout is in seconds. Each join request gets its own deadline, so a retry
            // in JoinOrCreateRoom starts a fresh window.
            var endTime = Time.time + m_networkSettings.JoinRoomTimeout;
            while (!PhotonNetwork.InRoom)
            {
                DebugTools.Log(
                    $"Connecting to master, offline:{PhotonNetwork.OfflineMode}, State: {PhotonNetwork.NetworkClientState}");
                if (attempt.IsInterrupted)
                {
                    return false;
                }

                if (!DoAwaitForNetwork(attempt, endTime))
                {
                    DebugTools.LogError($"Failed room connection.");
                    return false;
                }
                
                DebugTools.Log(
                    $"Waiting for master server photon to be ready. State: {PhotonNetwork.NetworkClientState}");
                await Task.Delay(m_tickInterval);
            }

            var isInRoom = PhotonNetwork.InRoom;
            if (isInRoom)
            {
                OnJoinedRoom?.Invoke();
                // A different room name is only logged; the join still counts as success.
                if (PhotonNetwork.CurrentRoom?.Name != roomName)
                {
                    DebugTools.LogError("joined room: " + PhotonNetwork.CurrentRoom?.Name + ", expected " + roomName);
                }
            }
            else
            {
                DebugTools.LogError("Failed to join room " + roomName);
            }

            return isInRoom;

        }

        private async Task<bool> TryConnectToMasterServer(PhotonConnectionAttempt attempt)
        {
            // An existing master server connection is reused without calling Photon.
            if (PhotonNetwork.NetworkClientState == ClientState.ConnectedToMasterServer)
            {
                return true;
            }
            // ConnectUsingSettings is only called from a disconnected state. In any other state,
            // the loop below waits for the connection already under way.
            if (!PhotonNetwork.IsConnected || PhotonNetwork.NetworkClientState == ClientState.Disconnected)
            {
                if (!TryConnectMaster())
                {
                    DebugTools.LogError($"Failed to connect with settings...");
                    return false;
                }
            }
            else
            {
                Debug.LogError($" not calling connect use settings in try connect to master... {PhotonNetwork.NetworkClientState} ");
            }
            var endTime = Time.time + m_networkSettings.JoinMasterServerTimeout;
            while (!PhotonNetwork.IsConnectedAndReady)
            {
                if (attempt.IsInterrupted)
                {
                    return false;
                }
                DebugTools.Log(
                    $"Connecting to master, offline:{PhotonNetwork.OfflineMode}, State: {PhotonNetwork.NetworkClientState}");
                // Falling back to Disconnected during the wait means the connection failed, so
                // waiting longer would not help.
                if (PhotonNetwork.NetworkClientState == ClientState.Disconnected)
                {
                    return false;
                }

                if (!DoAwaitForNetwork(attempt, endTime))
                {
                    DebugTools.LogError($"Photon connection failed : {PhotonNetwork.NetworkClientState}");
                    // A connection stuck reaching the name server is dropped. The next retry then
                    // sees Disconnected and calls ConnectUsingSettings again.
                    if (PhotonNetwork.NetworkClientState == ClientState.ConnectingToNameServer)
                    {
                        PhotonNetwork.Disconnect();
                    }

                    return false;
                }

                DebugTools.Log(
                    $"Waiting for master server photon to be ready. State: {PhotonNetwork.NetworkClientState}");
                await Task.Delay(m_tickInterval);
            }

            DebugTools.Log($"MasterServer connection completed successfully. State: {PhotonNetwork.NetworkClientState}");
            return true;
        }

        /// <summary>
        /// Single check for one polling tick. It is false when the service is stopped, the attempt
        /// is interrupted, Photon is in offline mode, the internet is unreachable, or endUnityTime
        /// has passed. A null attempt counts as not interrupted.
        /// </summary>
        private bool DoAwaitForNetwork(PhotonConnectionAttempt attempt, float endUnityTime)
        {
            if (!m_isRunning || attempt?.IsInterrupted == true)
            {
                return false;
            }

            if (!ValidateNetwork() || Time.time > endUnityTime)
            {
                return false;
            }

            return true;
        }

        private bool TryConnectMaster()
        {
            if (!ValidateNetwork())
            {
                return false;
            }

            Debug.Log(" started new connect using settings! ");
            // Returns false without calling Photon when validation fails, so offline mode or no
            // internet never starts a connection.
            return PhotonNetwork.ConnectUsingSettings();
        }

        private async Task<PhotonConnectionAttempt> GetAlreadyInProgressAttempt(AttemptType type)
        {
            if (m_activeAttempt == null)
            {
                return null;
            }
            // Copied to a local so the wait below keeps watching this attempt even if
            // m_activeAttempt is replaced meanwhile.
            var currentAttempt = m_activeAttempt;
            if (!currentAttempt.IsFinished && currentAttempt.Type == type)
            {
                // The attempt is returned after the wait so the caller can report its Success
                // instead of starting a duplicate.
                await m_threadHelper.WaitUntilTrue(() => currentAttempt.IsFinished, 20, 30f);
                return currentAttempt;
            }
            return null;
        }

        /// <summary>
        /// Repeats EnsureUserTokensValid until it succeeds or the attempt is rejected. Each pass
        /// waits 1 second, sets Fail with the returned text if sign-in failed, then sets
        /// ReconnectingServices with a JoinRoomTimeout timeout.
        /// </summary>
        private async Task<bool> DoEnsureLoginTokenSet(PhotonConnectionAttempt attempt)
        {
            var loggedIn = (false, string.Empty);
            
            if (!SetAttemptState(attempt, DescriptiveConnectionState.ReconnectingServices))
            {
                return false;
            }

            while (!loggedIn.Item1)
            {
                loggedIn = await EnsureUserTokensValid();
                DebugTools.Log($"relogging in: stop: {attempt.IsInterrupted} room: {m_inRoom}");
                await TaskUtils.WaitTime(1, CancellationToken.None ,true);
                if (!loggedIn.Item1 && !SetAttemptState(attempt, DescriptiveConnectionState.Fail, loggedIn.Item2))
                {
                    return false;
                }

                if (!SetAttemptState(attempt, DescriptiveConnectionState.ReconnectingServices, null, m_networkSettings.JoinRoomTimeout))
                {
                    return false;
                }
                // This pause also runs on the successful pass. For example, with JoinRoomTimeout
                // 10, each pass spends about 1 + 9 seconds unless the attempt's token ends the
                // wait early.
                await TaskUtils.WaitTime(m_networkSettings.JoinRoomTimeout - 1, attempt.Token, true);
            }
            return loggedIn.Item1;
        }

        private async Task<bool> DoEnsureMasterServerConnected(PhotonConnectionAttempt attempt)
        {
            // The device setting forces offline mode before any connection. ValidateNetwork fails
            // in offline mode, so the Photon state decides the outcome here.
            if (m_deviceSettingsService.Settings.ForcePhotonOfflineMode.Value)
            {
                PhotonNetwork.OfflineMode = true;
            }
            if (!SetAttemptState(attempt, DescriptiveConnectionState.AttemptMasterConnection))
            {
                return false;
            }
            // After a failure, the loop waits 0.5 s, sets Fail (with a hint when stuck at the name
            // server), and waits 2 s. It then returns to AttemptMasterConnection and only
            // continues when a room was previously joined, pausing JoinRoomTimeout − 1 seconds
            // before the next try.
            while (!await TryConnectToMasterServer(attempt))
            {
                await TaskUtils.WaitTime(.5f, CancellationToken.None, true);
                string msg = null;
                if (PhotonNetwork.NetworkClientState == ClientState.ConnectingToNameServer)
                {
                    msg = " Trying to reach nameserver, this might take a long time ( 10+ min) ";
                }
                if (!SetAttemptState(attempt, DescriptiveConnectionState.Fail, msg))
                {
                    return false;
                }
                
                if (attempt.IsInterrupted)
                {
                    return false;
                }

                await TaskUtils.WaitTime(2, CancellationToken.None, true);
                
                if (!SetAttemptState(attempt, DescriptiveConnectionState.AttemptMasterConnection))
                {
                    return false;
                }
                if (!m_inRoom)
                {
                    return false;
                }
                await TaskUtils.WaitTime(m_networkSettings.JoinRoomTimeout - 1, attempt.Token, true);
            }
            return true;
        }

        private async Task<bool> DoReconnect(PhotonConnectionAttempt attempt, float time = -1)
        {
            // Waits out the countdown. For example, StartTime 105 at Time.time 100.2 waits about
            // 4.8 seconds, and the attempt's token can cut this short.
            await TaskUtils.WaitTime(attempt.StartTime - Time.time, attempt.Token, true);
            var result = await DoEnsureLoginTokenSet(attempt);
            if (!result)
            {
                DebugTools.LogError("failed to ensure user is logged in / tokens set.");
                return false;
            }

            // ServicesReconnected marks the point between the sign-in step and the Photon steps
            // for listeners.
            if (!SetAttemptState(attempt, DescriptiveConnectionState.ServicesReconnected))
            {
                return false;
            }
            await TaskUtils.WaitTime(.5f, CancellationToken.None, true);

            if (attempt.IsInterrupted)
            {
                return false;
            }
            
            result = await DoEnsureMasterServerConnected(attempt);
            if (!result)
            {
                DebugTools.LogError("failed to connect to master server.");
                return false;
            }
            
            await TaskUtils.WaitTime(.5f, CancellationToken.None, true);

            OnBeforeRejoin?.Invoke();

            // Rejoins with the room stored by the last JoinOrCreateRoom and an empty
            // expected-users list. This call retries until it joins or the attempt is rejected.
            result = await JoinOrCreateRoom(attempt, m_lastRoomName, m_lastRoomOptions, m_lastLobby, new string[0]);
            // Photon reporting InRoom also triggers OnAfterRejoin, even when this join returned
            // false.
            if (result || PhotonNetwork.InRoom)
            {
                try
                {
                    OnAfterRejoin?.Invoke();
                }
                catch (Exception e)
                {
                    DebugTools.LogError("ex: " + e);
                }
            }
            return result;
        }

        private async Task<(bool, string)> EnsureUserTokensValid()
        {
            var errorMsg = string.Empty;
            var result = SignInResult.Success;
            // With no connected cloud server, sign-in is skipped and the result counts as success.
            if (m_lanraTixCloudService.ConnectedServer != null)
            {
                result = await m_signInService.Reconnect(m_lanraTixCloudService.ConnectedServer);
            }
            return (result == SignInResult.Success, errorMsg);
        }

        private bool ValidateNetwork()
        {
            // Offline mode counts as a failure, because every caller waits for a real server
            // connection.
            if (PhotonNetwork.OfflineMode || !m_isRunning)
            {
                DebugTools.LogError($"Offlinemode: {PhotonNetwork.OfflineMode}, exiting: {!m_isRunning} -> validation failed.");
                return false;
            }

            // Only the NotReachable value fails. Any other reachability value is accepted.
            if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
            {
                DebugTools.LogError("Internet reachability is not reachable. Validation failed.");
                return false;
            }

            return true;
        }

        private async Task<bool> WaitForLobbyConnect(PhotonConnectionAttempt attempt)
        {
            if (!ValidateNetwork())
            {
                return false;
            }

            var result = PhotonNetwork.JoinLobby();
            if (!result)
            {
                return false;
            }

            var endTime = Time.time + m_networkSettings.JoinMasterServerTimeout;
            while (!PhotonNetwork.InLobby)
            {
                // Checks IsFinished, where the other wait loops check IsInterrupted. Interruption
                // is still caught by DoAwaitForNetwork below.
                if (attempt.IsFinished)
                {
                    return false;
                }
                
                DebugTools.Log(
                    $"Connecting to lobby, offline:{PhotonNetwork.OfflineMode}, State: {PhotonNetwork.NetworkClientState}");
                if (!DoAwaitForNetwork(attempt, endTime))
                {
                    DebugTools.LogError($"Photon lobby connection failed.");
                    return false;
                }

                DebugTools.Log(
                    $"Waiting for lobby connect to be ready. State: {PhotonNetwork.NetworkClientState}");
                await Task.Delay(m_tickInterval);
            }

            return true;

        }

        /// <summary>
        /// Interrupts only an unfinished attempt, then clears the active slot. The next
        /// GetAlreadyInProgressAttempt then returns null, and SetAttemptState accepts any attempt.
        /// </summary>
        private void ResetConnectionState()
        {
            PhotonNetwork.OfflineMode = false;
            InterruptActiveAttempt();
            m_activeAttempt = null;

        }
    }
}
