/*
 * Configures SALSA lip-sync on an avatar. Setup adds or reuses the Salsa and QueueProcessor
 * components on the target, wires in the audio source and sets the audio analysis parameters, then
 * builds the visemes. ConfigureVisemes rebuilds only the visemes, on a Salsa already present on
 * the target. Both methods log an error and stop when a required argument is null. Each of the
 * three visemes drives one head blend shape: the small, medium and large mouth openings map to the
 * dd, CH and AA shapes.
 */
using CrazyMinnow.SALSA;
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Face {
    public static class SalsaSetup {
        public static void Setup(GameObject target, AudioSource audioSource, SkinnedMeshRenderer head) {
            Debug.Log("Configuring Salsa");

            // All checks run before any component is added, so a failed call leaves the target
            // unchanged.
            if (target == null) {
                Debug.LogError("Salsa setup: no target set.");
                return;
            }

            if (audioSource == null) {
                Debug.LogError("Salsa setup: no audio source set.");
                return;
            }

            if (head == null) {
                Debug.LogError("Salsa setup: no head mesh set.");
                return;
            }

            Debug.Log("Setting up Salsa with skinned mesh renderer: " + head.name);

            // Reusing existing components keeps a repeated call from adding a second Salsa or
            // QueueProcessor.
            Salsa salsa = target.GetComponent<Salsa>();
            if (salsa == null) {
                salsa = target.AddComponent<Salsa>();
            }

            QueueProcessor processor = target.GetComponent<QueueProcessor>();

            if (processor == null) {
                processor = target.AddComponent<QueueProcessor>();
            }

            // assign AudioSource component
            salsa.audioSrc = audioSource;
            salsa.queueProcessor = processor;

            // let Salsa make all of the initial speech analysis adjustments
            // based on the loudness and dynamic ranges of the source clips.
            salsa.autoAdjustAnalysis = true;

            // Salsa “tweak” utility for personalizing animations by modifying 
            // the source audio processing
            salsa.autoAdjustMicrophone = false;

            // set the analysis update with as low an operational cost as possible
            salsa.audioUpdateDelay = 0.0875f;

            // set minimum and maximum cutoff vales (expressed as percentages)
            // for the limiting analysis.
            salsa.loCutoff = 0.015f;
            salsa.hiCutoff = 0.75f;

            salsa.useAdvDyn = true;
            salsa.advDynPrimaryBias = 0.4f;

            salsa.useAdvDynJitter = true;
            salsa.advDynJitterAmount = 0.1f;
            salsa.advDynJitterProb = 0.2f;
            // no mix
            salsa.advDynSecondaryMix = 0f;

            // Viseme setup comes last, so it works on the Salsa instance configured above.
            SetupVisemes(head, salsa);
        }

        public static void ConfigureVisemes(GameObject target, SkinnedMeshRenderer head) {
            Debug.Log("Configuring Visemes");

            if (target == null) {
                Debug.LogError("Salsa setup: no target set.");
                return;
            }

            if (head == null) {
                Debug.LogError("Salsa setup: no head mesh set.");
                return;
            }

            Debug.Log("Setting up Salsa with skinned mesh renderer: " + head.name);

            // Unlike Setup, this adds no Salsa component; the target is expected to carry one
            // already.
            Salsa salsa = target.GetComponent<Salsa>();

            SetupVisemes(head, salsa);
        }

        private static void SetupVisemes(SkinnedMeshRenderer head, Salsa salsa) {
            // Clearing first places the three visemes below at indexes 0, 1 and 2, which the
            // visemes[n] lookups rely on.
            salsa.visemes.Clear();

            // viseme # 1, small
            salsa.visemes.Add(new LipsyncExpression("saySmall", new InspectorControllerHelperData(), 0.0f, true));
            // The first component and first controller of the new viseme's expression are named
            // and pointed at the head mesh.
            Expression exp = salsa.visemes[0].expData;
            exp.components[0].name = "saySmall component";
            exp.controllerVars[0].smr = head;

            // set blendshape
            int blendIndex = head.sharedMesh.GetBlendShapeIndex("dd");

            // A missing shape is only logged; -1 is still stored as the blend index.
            if (blendIndex == -1) {
                Debug.LogError("blend shape not found: dd");
            }

            SetupBlendShape(exp.controllerVars[0], blendIndex);

            // viseme # 2, medium
            salsa.visemes.Add(new LipsyncExpression("sayMedium", new InspectorControllerHelperData(), 0.0f, true));
            exp = salsa.visemes[1].expData;
            exp.components[0].name = "sayMedium component";
            exp.controllerVars[0].smr = head;

            blendIndex = head.sharedMesh.GetBlendShapeIndex("CH");

            if (blendIndex == -1) {
                Debug.LogError("blend shape not found: CH");
            }

            SetupBlendShape(exp.controllerVars[0], blendIndex);

            // viseme # 3, large
            salsa.visemes.Add(new LipsyncExpression("sayLarge", new InspectorControllerHelperData(), 0.0f, true));
            exp = salsa.visemes[2].expData;
            exp.components[0].name = "sayLarge component";
            exp.controllerVars[0].smr = head;

            blendIndex = head.sharedMesh.GetBlendShapeIndex("AA");

            if (blendIndex == -1) {
                Debug.LogError("blend shape not found: AA");
            }

            SetupBlendShape(exp.controllerVars[0], blendIndex);

            // Called once, after all three visemes are in place.
            salsa.DistributeTriggers();
            salsa.UpdateExpressionControllers();
        }

        /// <summary>
        /// Each viseme blends its shape over the full range from 0 to 1.
        /// </summary>
        private static void SetupBlendShape(InspectorControllerHelperData d, int blendIndex) {
            d.blendIndex = blendIndex;
            d.minShape = 0.0f;
            d.maxShape = 1f;
        }
    }
}
