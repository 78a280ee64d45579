/*
 * Plays one repeating blend-shape gesture, such as a blink, on a skinned mesh. The weights ramp
 * from 0 up to Multiplier, hold for ClosedDuration, ramp back to 0, then wait a random cooldown.
 * Update starts a cycle only in the Open state. It sets Closing at once and runs the cycle as a
 * coroutine on the given MonoBehaviour, so repeated Update calls don't stack cycles. The coroutine
 * passes through Closing, Closed and Opening in turn, and finally sets Open so the next Update can
 * begin again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Face {
    public class BlendShapeAnimationController {
        private enum State {
            Open,
            Closed,
            Opening,
            Closing
        }

        private State m_state;
        private float m_blendVal;

        public float Multiplier { get; set; } = 100;
        public float ClosedDuration { get; set; } = 0.1f;
        public float Speed { get; set; } = 8;

        public float MinCooldownSeconds { get; set; } = 3;
        public float MaxCooldownSeconds { get; set; } = 6;

        private SkinnedMeshRenderer Renderer { get; set; }

        /// <summary>
        /// Blend-shape indices are resolved once from the names; a name the mesh lacks is stored as
        /// -1.
        /// </summary>
        private List<int> m_indexes = new List<int>();

        public BlendShapeAnimationController(SkinnedMeshRenderer renderer, List<string> shapes) {
            Renderer = renderer;

            foreach (var shape in shapes) {
                m_indexes.Add(Renderer.sharedMesh.GetBlendShapeIndex(shape));
            }
        }

        public void Reset() {
            m_state = State.Open;
            m_blendVal = 0;

            foreach (int i in m_indexes) {
                Renderer.SetBlendShapeWeight(i, 0f);
            }
        }

        public void Update(MonoBehaviour parent) {
            if (m_state == State.Open) {
                // Drawn fresh for each cycle, for example somewhere between 3 and 6 seconds with
                // the defaults.
                float coolDown = UnityEngine.Random.Range(MinCooldownSeconds, MaxCooldownSeconds);

                m_state = State.Closing;
                parent.StartCoroutine(Run(coolDown));
            }
        }

        private IEnumerator Run(float coolDown) {
            while (m_state == State.Closing) {
                yield return Close();
            }

            while (m_state == State.Closed) {
                yield return KeepShut();
            }

            while (m_state == State.Opening) {
                yield return Open(coolDown);
            }
        }

        private IEnumerator Close() {
            // At Speed 8 and 60 frames per second, each frame adds about 0.133, so closing takes
            // about 8 frames, roughly 0.13 s.
            m_blendVal += Time.deltaTime * Speed;

            if (m_blendVal >= 1) {
                m_blendVal = Mathf.Clamp01(m_blendVal);
                m_state = State.Closed;
            }

            foreach (int i in m_indexes) {
                Renderer.SetBlendShapeWeight(i, m_blendVal * Multiplier);
            }

            yield return null;
        }

        private IEnumerator KeepShut() {
            yield return new WaitForSeconds(ClosedDuration);
            m_state = State.Opening;
        }

        private IEnumerator Open(float coolDown) {
            m_blendVal -= Time.deltaTime * Speed;

            if (m_blendVal <= 0) {
                m_blendVal = Mathf.Clamp01(m_blendVal);

                // The cooldown runs inside the Opening phase. The state stays Opening until it
                // ends, so no new cycle starts in the meantime.
                yield return new WaitForSeconds(coolDown);
                m_state = State.Open;
            }

            foreach (int i in m_indexes) {
                Renderer.SetBlendShapeWeight(i, m_blendVal * Multiplier);
            }

            yield return null;
        }
    }
}
