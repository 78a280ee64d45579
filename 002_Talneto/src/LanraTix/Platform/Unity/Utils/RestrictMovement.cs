/*
 * Holds chosen axes of a transform's position, Euler rotation and scale at values captured in
 * Awake, and can also clamp the position into a Min–Max box. The inspector flags are copied once
 * into an index-ordered lock array. LateUpdate reads that array every frame to overwrite locked
 * axes, then applies the bounds. LockAll freezes every axis at the current pose and, if IsLockable
 * was set at initialization, can restore the original per-axis flags.
 */
using System.Collections.Generic;
using System.Linq;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.PlayerLoop;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
    public class RestrictMovement : MonoBehaviour
    {
        /// <summary>
        /// When set, the position is clamped per axis between Min and Max, in local or world space
        /// following UseLocalPos.
        /// </summary>
        [InfoBox("The stored, locked position values will be set on initialization of the object, or updated if the lock method in the script is called.")]
        public bool LimitInBounds;
        public Vector3 Min;
        public Vector3 Max;

        public bool PosX;
        public bool PosY;
        public bool PosZ;
        /// <summary>
        /// Picks the space both for capturing the held position and for writing it back;
        /// UseLocalRot does the same for rotation.
        /// </summary>
        public bool UseLocalPos;

        public bool RotX;
        public bool RotY;
        public bool RotZ;
        public bool UseLocalRot;

        public bool ScaleX;
        public bool ScaleY;
        public bool ScaleZ;

        public bool IsLockable;

        private Vector3 m_initPosition;
        private Vector3 m_initRotation;
        private Vector3 m_initScale;

        private bool m_isLocked;
        /// <summary>
        /// Order is position X, Y, Z, rotation X, Y, Z, scale X, Y, Z; every index check in this
        /// class relies on it.
        /// </summary>
        private bool[] m_lockStates;
        /// <summary>
        /// Copy of the flags from initialization, kept only when IsLockable is set, so that
        /// LockAll(false) can undo a full lock.
        /// </summary>
        private List<bool> m_lockStatesSave;

        void Awake()
        {
            // Init must run first because SetValues reads the lock array; ApplyLimits then clamps
            // the starting position.
            Init();
            SetValues();
            ApplyLimits();
        }

        private void Init()
        {
            // Flags changed in the inspector after this point have no effect, since later code
            // reads only this array.
            m_lockStates = new bool[] { PosX, PosY, PosZ, RotX, RotY, RotZ, ScaleX, ScaleY, ScaleZ };
                
            if (IsLockable)
            {
                m_lockStatesSave = new List<bool>(m_lockStates);
            }
        }
        
        /// <summary>
        /// Captures current values only for groups with at least one locked axis, or for every
        /// group when saveAll is true; scale is always taken in local space.
        /// </summary>
        void SetValues(bool saveAll = false)
        {
            if (m_lockStates[0] || m_lockStates[1] || m_lockStates[2] || saveAll)
            {
                if (!UseLocalPos)
                    m_initPosition = transform.position;

                if (UseLocalPos)
                    m_initPosition = transform.localPosition;
            }

            if (m_lockStates[3] || m_lockStates[4] || m_lockStates[5] || saveAll)
            {
                if (!UseLocalRot)
                    m_initRotation = transform.eulerAngles;

                if (UseLocalRot)
                    m_initRotation = transform.localEulerAngles;
            }
            if (m_lockStates[6] || m_lockStates[7] || m_lockStates[8] || saveAll)
            {
                m_initScale = transform.localScale;
            }
        }

        /// <summary>
        /// Running in LateUpdate lets the held values override changes made by other scripts in
        /// Update during the same frame.
        /// </summary>
        void LateUpdate()
        {
            UpdateMovement();
        }

        void UpdateMovement()
        {
            if (m_lockStates[0] || m_lockStates[1] || m_lockStates[2])
            {
                if (!UseLocalPos)
                {
                    // Locked axes take the stored value while free axes keep the current one; e.g.
                    // only PosY locked at 2 with position (5, 7, 1) gives (5, 2, 1).
                    transform.position = new Vector3(m_lockStates[0] ? m_initPosition.x : transform.position.x, m_lockStates[1] ? m_initPosition.y : transform.position.y, m_lockStates[2] ? m_initPosition.z : transform.position.z);
                }

                if (UseLocalPos)
                {
                    transform.localPosition = new Vector3(m_lockStates[0] ? m_initPosition.x : transform.localPosition.x, m_lockStates[1] ? m_initPosition.y : transform.localPosition.y, m_lockStates[2] ? m_initPosition.z : transform.localPosition.z);
                }
                
            }

            if (m_lockStates[3] || m_lockStates[4] || m_lockStates[5])
            {
                if (!UseLocalRot)
                {
                    transform.eulerAngles = new Vector3(m_lockStates[3] ? m_initRotation.x : transform.eulerAngles.x, m_lockStates[4] ? m_initRotation.y : transform.eulerAngles.y, m_lockStates[5] ? m_initRotation.z : transform.eulerAngles.z);
                }

                if (UseLocalRot)
                {
                    transform.localEulerAngles = new Vector3(m_lockStates[3] ? m_initRotation.x : transform.localEulerAngles.x, m_lockStates[4] ? m_initRotation.y : transform.localEulerAngles.y, m_lockStates[5] ? m_initRotation.z : transform.localEulerAngles.z);
                }
            }

            if (m_lockStates[6] || m_lockStates[7] || m_lockStates[8])
            {
                transform.localScale = new Vector3(m_lockStates[6] ? m_initScale.x : transform.localScale.x, m_lockStates[7] ? m_initScale.y : transform.localScale.y, m_lockStates[8] ? m_initScale.z : transform.localScale.z);
            }
            
            ApplyLimits();
        }

        

        public void LockAll(bool doLock)
        {
            // Covers calls made before Awake has built the lock array.
            if (m_lockStates == null)
                Init();
            
            if (doLock)
            {
                SetValues(true);
                for (int i = 0; i < m_lockStates.Length; i++)
                {
                    m_lockStates[i] = true;
                }
            }
            else if (m_lockStatesSave != null)
            {
                // ToArray gives a fresh array, so the saved list stays unchanged for later
                // unlocks.
                m_lockStates = m_lockStatesSave.ToArray();
            }
        }

        public void ApplyLimits()
        {
            if (LimitInBounds)
            {
                if(UseLocalPos)
                    transform.localPosition =ApplyLimits(transform.localPosition, Min, Max);
                else
                    transform.position = ApplyLimits(transform.position, Min, Max);

            }
        }

        /// <summary>
        /// Orders each pair of bounds first, so a and b may be given either way round; e.g. a.x =
        /// 5, b.x = 2 and value.x = 7 give 5.
        /// </summary>
        public Vector3 RestrictBetweenPoints(Vector3 value, Vector3 a, Vector3 b)
        {
            Vector3 result = value;
            for (int i = 0; i < 3; i++)
            {
                float min = a[i];
                float max = b[i];
                if (b[i] < a[i])
                {
                    min = b[i];
                    max = a[i];
                }
                if (value[i] < min)
                {
                    result[i] = min;
                }
                if (value[i] > max)
                {
                    result[i] = max;
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike RestrictBetweenPoints, takes min and max as given without reordering them.
        /// </summary>
        Vector3 ApplyLimits(Vector3 value, Vector3 min, Vector3 max)
        {
            Vector3 result = value;
            for (int i = 0; i < 3; i++)
            {
                if (value[i] < min[i])
                {
                    result[i] = min[i];
                }
                if (value[i] > max[i])
                {
                    result[i] = max[i];
                }
            }

            return result;
        }

    }
}
