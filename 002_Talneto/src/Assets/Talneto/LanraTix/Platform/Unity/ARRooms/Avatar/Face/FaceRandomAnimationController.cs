/*
 * Gives the head idle motion by running six independent blend-shape cycles: blinks, glances left
 * and right, a frown, and raised and lowered brows. Start builds the controllers from Renderer.
 * Update ticks each one and hosts their coroutines on this component, and OnEnable resets every
 * weight to zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Face {
    public class FaceRandomAnimationController : MonoBehaviour {
        /// <summary>
        /// Must be set before Start, because each controller reads its mesh's blend-shape indices
        /// in its constructor.
        /// </summary>
        public SkinnedMeshRenderer Renderer { get; set; }

        /// <summary>
        /// Empty until Start, so the OnEnable that Unity calls before the first Start resets
        /// nothing.
        /// </summary>
        private List<BlendShapeAnimationController> m_controllers = new List<BlendShapeAnimationController>();

        public void Start() {
            // The blink keeps the class defaults. The others use slower ramps and longer holds;
            // for example, the brows-up cycle holds for 4 s and peaks at weight 50 instead of 100.
            m_controllers = new List<BlendShapeAnimationController>() {
                new BlendShapeAnimationController(Renderer, new List<string>() { "EyeBlink_L", "EyeBlink_R" }),
                new BlendShapeAnimationController(Renderer, new List<string>() { "EyesLeft" }) {
                    ClosedDuration = 1f,
                    MinCooldownSeconds = 8,
                    MaxCooldownSeconds = 15,
                    Speed = 3
                },
                new BlendShapeAnimationController(Renderer, new List<string>() { "EyesRight" }) {
                    ClosedDuration = 1f,
                    MinCooldownSeconds = 5,
                    MaxCooldownSeconds = 20,
                    Speed = 3
                },
                new BlendShapeAnimationController(Renderer, new List<string>() { "frown" }) {
                    ClosedDuration = 4f,
                    MinCooldownSeconds = 5,
                    MaxCooldownSeconds = 20,
                    Speed = 3
                },
                new BlendShapeAnimationController(Renderer, new List<string>() { "BrowsU_L", "BrowsU_C", "BrowsU_R" }) {
                    ClosedDuration = 4f,
                    MinCooldownSeconds = 5,
                    MaxCooldownSeconds = 10,
                    Speed = 3,
                    Multiplier = 50
                },
                new BlendShapeAnimationController(Renderer, new List<string>() { "BrowsD_L", "BrowsD_R" }) {
                    ClosedDuration = 4f,
                    MinCooldownSeconds = 5,
                    MaxCooldownSeconds = 30,
                    Speed = 3,
                    Multiplier = 50
                },
            };
        }

        public void OnEnable() {
            foreach (var con in m_controllers) {
                con.Reset();
            }
        }

        public void Update() {
            foreach (var con in m_controllers) {
                con.Update(this);
            }
        }
    }
}
