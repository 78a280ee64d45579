using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Services;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Services.MovementService
{
    /// <summary>
    /// Based on the recommendations of Microsoft @ https://learn.microsoft.com/en-us/dotnet/standard/events/
    /// </summary>
    /// <param name="sender">The object that sends the event.</param>
    /// <param name="args">A MoveEventHandlerArgs that contains the event data.</param>
    public delegate void MoveEventHandler(IMover sender, MoveEventHandlerArgs args);

    /// <summary>
    /// Class that knows how to move an object.
    /// </summary>
    public interface IMover
    {
        
        /// <summary>
        /// Called when the movement has started based on a world position.
        /// </summary>
        /// <param name="worldPosition">A world position.</param>
        public void MoveStart(Vector3 worldPosition);
        
        /// <summary>
        /// Called on an update based on mouse movement.
        /// </summary>
        /// <param name="mousePosition">Mouse pointer position on the screen.</param>
        public void Move(Vector2 mousePosition);
        
        /// <summary>
        /// Called on an update based on a world position.
        /// </summary>
        /// <param name="worldPosition">A world position</param>
        public void Move(Vector3 worldPosition);
        
        /// <summary>
        /// Called to mark the end of the movement based on mouse movement.
        /// </summary>
        /// <param name="mousePosition">Mouse pointer position on the screen.</param>
        public void MoveEnd(Vector2 mousePosition);
        
        /// <summary>
        /// Called to mark the end of the movement based on a world position.
        /// </summary>
        /// <param name="worldPosition">A world position.</param>
        public void MoveEnd(Vector3 worldPosition);
        
        /// <summary>
        /// Event to be triggered when movement has started.
        /// </summary>
        public event MoveEventHandler StartMove;
        
        /// <summary>
        /// Event to be triggered on an update call.
        /// </summary>
        public event MoveEventHandler Moving;
        
        /// <summary>
        /// Event to be triggered when the movement is finished.
        /// </summary>
        public event MoveEventHandler EndMove;
        
        
        
        /// <summary>
        /// Returns the parent game object who have this script attached to it.
        /// </summary>
        public GameObject GameObject { get; }        
    }
}
