/*
 * Eases a GameObject's local transform toward a target over several steps, and provides a snapshot
 * type that serves as that target. Each step moves by deltaTime times the remaining distance times
 * a gain, so motion slows as it nears the goal. Every loop also stops after three seconds of
 * accumulated time and then snaps exactly to the target. The IEnumerator versions run as Unity
 * coroutines, one step per yielded frame, while the Task version advances after a short delay
 * instead. InitialTransform records the position, rotation and scale to return to.
 */
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Utils.Movement
{ 
    public static class SmoothMovementUtils
    {
        public static IEnumerator SmoothToggle(this GameObject gameObject, Vector3 endScale, bool activate)
        {
            // Starts at 1 so the loop body runs at least once.
            float scale = 1;    
            float time = 0;

            if(activate)
            {
                gameObject.SetActive(activate);
            }

            // The scale restarts from zero for both activation and deactivation.
            gameObject.transform.localScale = Vector3.zero;

            while (scale > 0.001)
            {
                scale = Vector3.Distance(gameObject.transform.localScale, endScale);

                if (scale > 0.001)
                {
                    // Step size is deltaTime × remaining distance × 6. With 1 unit left and a
                    // deltaTime of 0.02, the step is 0.12, leaving 0.88, so each frame removes
                    // about 12% of what remains.
                    gameObject.transform.localScale = Vector3.MoveTowards(gameObject.transform.localScale, endScale, Time.deltaTime * scale * 6);
                }

                time += Time.deltaTime;

                // Ends the animation after three seconds of accumulated frame time, even if the
                // 0.001 threshold was never reached.
                if (time > 3)
                {
                    break;
                }

                yield return null;
            }

            // Snaps to the exact target, since the loop stops either within 0.001 of it or at the
            // time cap.
            gameObject.transform.localScale = endScale;

            // Deactivation waits until after the animation, so the object stays visible while it
            // scales.
            if (!activate)
            {
                gameObject.SetActive(activate);
            }
        }
        
        public static IEnumerator SmoothResetTransform(this InitialTransform initialTransform)
        {
            float distance = 1;
            float angle = 1;
            float scale = 1;
            float time = 0;

            GameObject gameObject = initialTransform.GO;

            // Runs until position, rotation and scale are all within 0.01, where rotation is
            // measured in degrees by Quaternion.Angle.
            while (distance > 0.01 || angle > 0.01 || scale > 0.01)
            { 
                distance = Vector3.Distance(gameObject.transform.localPosition, initialTransform.Position);
                angle = Quaternion.Angle(gameObject.transform.localRotation, initialTransform.Rotation);
                scale = Vector3.Distance(gameObject.transform.localScale, initialTransform.Scale);

                if (distance > 0.01)
                {
                    gameObject.transform.localPosition = Vector3.MoveTowards(gameObject.transform.localPosition, initialTransform.Position, Time.deltaTime * distance * 5);
                }

                if (angle > 0.01)
                {
                    // Uses the same proportional step as position, in degrees: 90° remaining at a
                    // deltaTime of 0.02 gives a 9° step.
                    gameObject.transform.localRotation = Quaternion.RotateTowards(gameObject.transform.localRotation, initialTransform.Rotation, Time.deltaTime * angle * 5);
                }

                if(scale > 0.01)
                {
                    gameObject.transform.localScale = Vector3.MoveTowards(gameObject.transform.localScale, initialTransform.Scale, Time.deltaTime * scale * 5);
                }

                time += Time.deltaTime;

                if(time > 3)
                {
                    break;
                }

                yield return null;
            }

            // Final snap so all three components match the snapshot exactly.
            gameObject.transform.localRotation = initialTransform.Rotation;
            gameObject.transform.localPosition = initialTransform.Position;
            gameObject.transform.localScale = initialTransform.Scale;
        }
        
        /// <summary>
        /// Uses the same easing as SmoothResetTransform, with the gain taken from factor instead of
        /// a fixed 5; a factor of 0 leaves the object in place until the three-second cap.
        /// </summary>
        public static async Task<Task> SmoothResetTransformTask(this InitialTransform initialTransform, float factor, CancellationToken cancellationToken)
        {
            float distance = 1;
            float angle = 1;
            float scale = 1;
            float time = 0;

            GameObject gameObject = initialTransform.GO;

            while (distance > 0.01 || angle > 0.01 || scale > 0.01)
            { 
                try 
                {
                    distance = Vector3.Distance(gameObject.transform.localPosition, initialTransform.Position);
                    angle = Quaternion.Angle(gameObject.transform.localRotation, initialTransform.Rotation);
                    scale = Vector3.Distance(gameObject.transform.localScale, initialTransform.Scale);

                    if (distance > 0.01)
                    {
                        gameObject.transform.localPosition = Vector3.MoveTowards(gameObject.transform.localPosition, initialTransform.Position, Time.deltaTime * distance * factor);
                    }

                    if (angle > 0.01)
                    {
                        gameObject.transform.localRotation = Quaternion.RotateTowards(gameObject.transform.localRotation, initialTransform.Rotation, Time.deltaTime * angle * factor);
                    }

                    if(scale > 0.01)
                    {
                        gameObject.transform.localScale = Vector3.MoveTowards(gameObject.transform.localScale, initialTransform.Scale, Time.deltaTime * scale * factor);
                    }

                    time += Time.deltaTime;

                    if(time > 3)
                    {
                        break;
                    }

                    cancellationToken.ThrowIfCancellationRequested();
                    // Moves to the next step after a one-millisecond delay instead of waiting for
                    // a frame.
                    await Task.Delay(1);
                }
                catch (OperationCanceledException)
                {
                }
            }

            gameObject.transform.localRotation = initialTransform.Rotation;
            gameObject.transform.localPosition = initialTransform.Position;
            gameObject.transform.localScale = initialTransform.Scale;

            return Task.CompletedTask;
        }

        /// <summary>
        /// Restores the snapshot immediately, without animation.
        /// </summary>
        public static void ResetTransform(this InitialTransform initialTransform)
        {
            GameObject gameObject = initialTransform.GO;
            gameObject.transform.localPosition = initialTransform.Position;
            gameObject.transform.localRotation = initialTransform.Rotation;
            gameObject.transform.localScale = initialTransform.Scale;
        }
    }

    /// <summary>
    /// Holds a target GameObject and the local position, rotation and scale to restore it to.
    /// </summary>
    public sealed class InitialTransform
    {
        public GameObject GO;
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 Scale;

        /// <summary>
        /// Captures the object's current local transform as the target.
        /// </summary>
        public InitialTransform(GameObject gameobject)
        {
            GO = gameobject;
            Position = GO.transform.localPosition;
            Rotation = GO.transform.localRotation;
            Scale = GO.transform.localScale;
        }

        /// <summary>
        /// Takes an explicit target instead of reading the current transform.
        /// </summary>
        public InitialTransform(GameObject gameobject, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            GO = gameobject;
            Position = position;
            Rotation = rotation;
            Scale = scale;
        }
    }
}
