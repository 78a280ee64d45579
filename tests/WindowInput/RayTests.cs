/*
 * Checks how WindowInputRay turns a pointer's u and v, together with a reconstruction's pose and
 * field of view, into a Unity ray. Every reconstruction is placed at (1, 2, 3) with no rotation
 * and 45 degrees on each side. The frame name decides whether the pose is used as is, placed
 * through a rig transform, or replaced by the camera.
 */
using Brareno.WindowInput;
using UnityEngine;
using Xunit;

namespace Tests.WindowInput
{
    public class RayTests
    {
        static WindowInputReconstruction Reconstruction(string frame) => new WindowInputReconstruction
        {
            frame = frame,
            pose = new WindowInputPose
            {
                position = new WindowInputVector3 { x = 1, y = 2, z = 3 },
                orientation = new WindowInputQuaternion { w = 1 },
            },
            fov = new WindowInputFov { angleLeft = -0.7853981633974483, angleRight = 0.7853981633974483, angleDown = -0.7853981633974483, angleUp = 0.7853981633974483 },
        };

        [Fact]
        public void BuildsTheRayFromTheReconstructionPoseAndFov()
        {
            var pointer = new WindowInputPointer { u = 1.0, v = 0.5 };

            Assert.True(WindowInputRay.TryBuildRoutedRay(pointer, Reconstruction(WindowInputContract.FrameOpenXrStage), null, null, out var origin, out var direction));

            // Right-handed pose converted to Unity's frame: z is negated; u=1 at 45 degrees aims right and forward.
            Assert.Equal(new Vector3(1f, 2f, -3f), origin);
            Assert.True((direction - new Vector3(1f, 0f, 1f).normalized).magnitude < 1e-4f);
        }

        [Fact]
        public void PlacesTheReconstructionThroughTheTrackingSpace()
        {
            var rig = new GameObject("rig").transform;
            rig.position = new Vector3(10f, 0f, 0f);
            rig.rotation = Quaternion.Euler(0f, 90f, 0f);

            // The pose (1, 2, 3) becomes (1, 2, -3) in Unity's frame. A 90 degree turn about y
            // maps it to (-3, 2, -1), and adding the rig's (10, 0, 0) gives (7, 2, -1). The centre
            // ray points forward, and the same turn makes it point right.
            WindowInputRay.BuildRay(Reconstruction(WindowInputContract.FrameOpenXrLocalFloor), 0.5, 0.5, null, rig, out var origin, out var direction);

            Assert.True((origin - new Vector3(7f, 2f, -1f)).magnitude < 1e-4f);
            Assert.True((direction - Vector3.right).magnitude < 1e-4f);
        }

        [Fact]
        public void FallsBackToTheCameraWithoutAClientSpaceReconstruction()
        {
            var camera = new GameObject("camera").AddComponent<Camera>();
            camera.transform.position = new Vector3(0f, 1f, 0f);

            var fromReconstruction = WindowInputRay.BuildRay(Reconstruction(WindowInputContract.FrameBrarenoRender), 0.5, 0.5, camera, null, out var origin, out var direction);

            // A render-frame reconstruction is not used, so BuildRay returns false and the ray
            // comes from the camera at height 1, looking forward.
            Assert.False(fromReconstruction);
            Assert.True((direction - Vector3.forward).magnitude < 1e-4f);
            Assert.True(origin.z > 0f && Mathf.Approximately(origin.y, 1f));
            Assert.False(WindowInputRay.TryBuildRoutedRay(null, null, camera, null, out _, out _));
            Assert.False(WindowInputRay.TryBuildRoutedRay(new WindowInputPointer(), null, null, null, out _, out _));
        }
    }
}
