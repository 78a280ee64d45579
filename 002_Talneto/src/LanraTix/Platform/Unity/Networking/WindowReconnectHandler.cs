/*
 * Stores a window's ID, pose and spawn arguments, and respawns the window through WindowFactory
 * when this client joins a room as master and alone. SetParameters must run before the join, or
 * the respawn uses default values.
 */
namespace Talneto.LanraTix.Platform.Unity.Networking
{
    using Talneto.LanraTix.Platform.Unity.ARRooms;
    using Talneto.LanraTix.Platform.Unity.ARRooms.Room;
    using global::Photon.Pun;
    using UnityEngine;
    using Zenject;

    public class WindowReconnectHandler : MonoBehaviourPunCallbacks
    {
        public string WindowID;
        public Vector3 Position;
        public Quaternion Rotation;
        public object[] args;

        /// <summary>
        /// Stores the window parameters used to respawn the window after reconnecting.
        /// </summary>
        /// <param name="windowID">The window id</param>
        /// <param name="position">The window position</param>
        /// <param name="rotation">The window rotation</param>
        /// <param name="args">Additional spawn arguments</param>
        public void SetParameters(string windowID, Vector3 position, Quaternion rotation, object[] args)
        {
            WindowID = windowID;
            Position = position;
            Rotation = rotation;
            this.args = args;
        }

        /// <summary>
        /// Respawns the window when joining a room as its only player.
        /// </summary>
        public override void OnJoinedRoom()
        {
            base.OnJoinedRoom();
            if (PhotonNetwork.IsMasterClient)
            {
                // A count of one means no other player is in the room, so the master spawns the
                // window again; joining a room that already has others leaves it alone.
                if (PhotonNetwork.CurrentRoom.PlayerCount == 1)
                {
                    WindowFactory factory = new WindowFactory();
                    factory.SpawnWindowNetworkInitializer(WindowID, Position, Rotation, args);
                }
            }
        }
    }
}
