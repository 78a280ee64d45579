using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Photon.Prototyping
{
    public class TestroomSetup : MonoBehaviour
    {
        // Change this name to whatever you want users to see.
        private const string playerName = "Test Player";
        /// <summary>
        /// Used both as the room name and as the lobby name, so all test clients meet in the same
        /// lobby and room.
        /// </summary>
        private const string roomName = "Test Room";

        private void Start()
        {
            Debug.Log("Connecting to Photon Network");
            ConnectToPhoton();
        }

        /// <summary>
        /// Set in Awake so it is in place before Start connects and any room is joined.
        /// </summary>
        private void Awake()
        {
            // automatically sync level (scene) between all clients
            PhotonNetwork.AutomaticallySyncScene = true;
        }

        // this is called on start.
        private void ConnectToPhoton()
        {
            // sets the GameVersion. Basically if you change a script, this will make sure the new scripts aren't mixed with the old ones.
            PhotonNetwork.GameVersion = "1";
            // This connects to the Photon Network, utilizing the settings saved in Tools -> Photon Unity Networking -> Highlight Server Settings. This is the backbone for all RPC's and networking.
            PhotonNetwork.ConnectUsingSettings(); 
        }

        public void JoinRoom()
        {
            if (PhotonNetwork.IsConnected)
            {
                // sets player name
                PhotonNetwork.LocalPlayer.NickName = playerName;

                //this is creating the roomName Test Room, it's a room that's meant to be shared between players.
                Debug.Log("PhotonNetwork.IsConnected! | Trying to Create/Join Room ");
                
                var roomOptions = new RoomOptions();
                var typedLobby = new TypedLobby(roomName, LobbyType.Default);
            
                // Joins the room if it exists, otherwise creates it with default options, so the
                // first client to arrive creates it.
                PhotonNetwork.JoinOrCreateRoom(roomName, roomOptions, typedLobby, null);
            }
        }

        /// <summary>
        /// Loads the scene only with more than one player; CurrentRoom is null outside a room.
        /// </summary>
        public void LoadArena()
        {
            if (PhotonNetwork.CurrentRoom.PlayerCount > 1)
            {
                // With automatic scene sync on, the other clients follow this level load.
                PhotonNetwork.LoadLevel("MainArena");
            }
        }

        #region Photon Messages

        // these are messages that return information about what's happening online.

        // happens when the Photon Network is successfully connected to.
        public void OnConnected()
        {
            Debug.Log("Connected to Photon!");
        }

        // calls when you disconnect.
        public void OnDisconnected(DisconnectCause cause)
        {
            Debug.LogError("Disconnected. Please check your Internet connection.");
        }

        public void OnJoinedRoom()
        {
            if (PhotonNetwork.IsMasterClient)
            {
                Debug.Log("You are Lobby Leader");
            }
        }

        #endregion

    }
}
