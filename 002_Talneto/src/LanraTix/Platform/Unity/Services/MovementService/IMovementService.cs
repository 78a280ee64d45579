using System.ComponentModel;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Services.MovementService
{
    /// <summary>
    /// Drives a start, move, end sequence for object movement, from either screen or world
    /// positions. Start must succeed before Move and End have any effect.
    /// </summary>
    public interface IMovementService : INotifyPropertyChanged, IService, IDefaultable
    {
        /// <summary>
        /// Marks the begin of movement, based on a users mouse position.
        /// </summary>
        /// <param name="mousePosition">Mouse pointer position on the screen.</param>
        /// <returns>False if no object manipulator was found, or when the object is frozen, true otherwise</returns>
        public bool Start(Vector2 mousePosition);

        /// <summary>
        /// Marks the begin of movement, based on a given position.
        /// </summary>
        /// <param name="selectedObject"></param>
        /// <param name="worldPosition">A world position.</param>
        /// <returns>Whether the move has started</returns>
        public bool Start(GameObject selectedObject, Vector3 worldPosition);

        /// <summary>
        /// Move the object based on a users mouse position.
        /// </summary>
        /// <param name="mousePosition">Mouse pointer position on the screen.</param>
        /// <returns>Whether the move has happened or not</returns>
        public bool Move(Vector2 mousePosition);

        /// <summary>
        /// Move the object based on a given world position.
        /// </summary>
        /// <param name="worldPosition">The world position.</param>
        /// <returns>Whether the move has happened or not</returns>
        public bool Move(Vector3 worldPosition);

        /// <summary>
        /// Marks the end of the movement, based on a users mouse position.
        /// </summary>
        /// <param name="mousePosition">Mouse pointer position on the screen.</param>
        /// <returns>Whether the move has ended or not</returns>
        public bool End(Vector2 mousePosition);

        /// <summary>
        /// Marks the end of the movement, based on a given world position.
        /// </summary>
        /// <param name="worldPosition">The world position.</param>
        /// <returns>Whether the move has ended or not</returns>
        public bool End(Vector3 worldPosition);

        /// <summary>
        /// Turns object movement on or off.
        /// </summary>
        public bool ObjectMovement { get; set; }
    }
}
