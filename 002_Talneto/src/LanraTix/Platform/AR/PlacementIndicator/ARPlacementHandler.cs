/*
 * Drives AR room placement. Each frame until the room is placed, it raycasts from the screen
 * centre, against detected planes or, with height locked, against a spawned infinite plane. It
 * moves the indicator to the resulting pose and switches indicator and UI by plane orientation. A
 * placement request while on a vertical plane stores the wall pose and asks for a floor; otherwise
 * it places, combining the stored wall with the floor height if a wall was chosen. Placing writes
 * the pose into the placement service, shows the wall effect, activates and anchors the 3D space,
 * stops plane detection and joins or creates a network room if not already in one. Reposition
 * events reset the state and restart the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Apps.GeologyApp.AR.Scripts;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Utils;
using NaughtyAttributes;
using Photon.Pun;
using Unity.XR.CoreUtils;
using UnityEngine;
using UnityEngine.XR;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;
using Zenject;

namespace Talneto.LanraTix.Platform.AR.PlacementIndicator
{
	public class ARPlacementHandler : MonoBehaviour
	{
		[Header("Settings")]
		[Tooltip("If ARF Remote is enabled then we won't skip the AR Placement in the editor.")]
		public bool arFoundationRemoteEnabled;
		[Tooltip("Vertical plane detection is not very reliable without lidar, but this might change when AR Camera technology improves.")]
		public bool useVerticalPlanesOnlyWithLidar = true;

		[Foldout("References")]
		public XROrigin sessionOrigin;
		[Foldout("References")]
		public ARPlacementCanvas placementCanvas;
		[Foldout("References")]
		public GameObject space3D;
		[Foldout("References")]
		public WallVisualization wallVisualization;
		[Foldout("References")]
		public ARPlacementIndicatorHandler indicatorHandler;
		[Foldout("References")]
		public LockYButton lockYButton;
		[Foldout("References")]
		public GameObject infinitePlanePrefab;

		/// <summary>
		/// Both managers are taken from this GameObject in Awake, so it must carry an
		/// ARRaycastManager and an ARPlaneManager.
		/// </summary>
		private ARRaycastManager m_raycastManager;
		private ARPlaneManager m_planeManager;

		private IProjectService m_projectService;
		private IPlacementService m_placementService;
		private IProgressMonitorService m_progressMonitorService;
		private PlacementConfiguration placementConfig;

		private bool m_useVerticalWall = true;
		private RotationMethod rotationMethod;
		private PlaneOrientation m_orientation;
		/// <summary>
		/// Live pose under the screen centre; m_tempWallPose keeps the wall pose stored by the
		/// first of the two placement steps.
		/// </summary>
		private Pose m_placementPose;
		private Pose m_tempWallPose;
		private bool m_isPlaced;
		private bool m_firstPlaneFound;
		private bool m_hasSelectedWall;
		private bool m_lockY;
		private Vector2 m_startVector;
		private Vector2 m_currVector;
		/// <summary>
		/// Viewport coordinates of the screen centre, used by both the AR raycast and the
		/// infinite-plane physics raycast.
		/// </summary>
		private Vector3 screenCenter = new Vector3(0.5f, 0.5f);
		/// <summary>
		/// Reused for every raycast; the raycast manager refills it with the nearest hit first.
		/// </summary>
		private List<ARRaycastHit> m_planeHits_ScreenCenter = new List<ARRaycastHit>();
		private ARPlane m_currentPlane;
		private ARRaycastHit m_currentPlaneHit;
		private GameObject m_infinitePlaneInstance;

		#region Setup & LifeCycle
		/// <summary>
		/// Called by Zenject; Awake dereferences m_placementService, so injection must have
		/// happened before Awake runs.
		/// </summary>
		[Inject]
		private void Construct(IProjectService projectService, IPlacementService placementService, IProgressMonitorService progressMonitorService, IPlacementSettings placementSettings)
		{
			m_projectService = projectService;
			m_placementService = placementService;
			m_progressMonitorService = progressMonitorService;

			placementConfig = placementSettings.GetPlacementConfiguration();
		}

		private void Awake()
		{
			m_raycastManager = GetComponent<ARRaycastManager>();
			m_planeManager = GetComponent<ARPlaneManager>();

			// PlacementRequested is reached both from this service event and from the canvas
			// button wired in OnEnable.
			m_placementService.OnPlacementRequested += PlacementRequested;
			m_placementService.OnRepositionRoom += RepositionRoom;
		}

		private void OnDestroy()
		{
			m_placementService.OnPlacementRequested -= PlacementRequested;
			m_placementService.OnRepositionRoom -= RepositionRoom;
		}

		private void OnEnable()
		{
			placementCanvas.placementButton.onClick.AddListener(PlacementRequested);
			lockYButton.lockButton.onClick.AddListener(LockYClicked);
			lockYButton.unlockButton.onClick.AddListener(UnlockYClicked);
		}

		private void OnDisable()
		{
			placementCanvas.placementButton.onClick.RemoveAllListeners();
			lockYButton.lockButton.onClick.RemoveAllListeners();
			lockYButton.unlockButton.onClick.RemoveAllListeners();
		}

		private void Start()
		{
			SetVerticalPlaneUseage();

			// In the editor without the remote option, the room is placed at once at the
			// configured editor position, and neither TriggerFirstPlacement nor PreparePlacement
			// runs.
			if (SkipPlacement())
			{
				PlaceWall();
				return;
			}

			m_placementService.TriggerFirstPlacement();

			PreparePlacement();
		}
		#endregion

		/// <summary>
		/// With the setting off, vertical planes are accepted and the plane manager's detection
		/// mode is left as configured. With it on, both follow whether any XR mesh subsystem
		/// exists.
		/// </summary>
		private void SetVerticalPlaneUseage()
		{
			if (!useVerticalPlanesOnlyWithLidar)
			{
				m_useVerticalWall = true;
				return;
			}

			m_useVerticalWall = IsMeshSubsystemSupported();
			DebugTools.Log($"Device uses Lidar / MeshSubsystem = {m_useVerticalWall}");

			if (m_useVerticalWall)
			{
				m_planeManager.requestedDetectionMode = UnityEngine.XR.ARSubsystems.PlaneDetectionMode.Horizontal | UnityEngine.XR.ARSubsystems.PlaneDetectionMode.Vertical;
				return;
			}

			m_planeManager.requestedDetectionMode = UnityEngine.XR.ARSubsystems.PlaneDetectionMode.Horizontal;
		}

		private void PreparePlacement()
		{
			// reset variables
			m_isPlaced = false;
			m_hasSelectedWall = false;
			m_lockY = false;
			m_firstPlaneFound = false;

			// Gives the lock button its unlocked look, matching m_lockY being reset.
			lockYButton.Unlock();

			// toggle UI elements
			placementCanvas.gameObject.SetActive(true);
			TogglePlaneDetection(true);
			placementCanvas.ShowUI_FirstTimeTracking();
			indicatorHandler.HideAllIndicators(true);

			// toggle other settings
			rotationMethod = RotationMethod.FaceTowardsUser;
			// Starting from NotSet makes the first accepted plane hit call ChangeOrientation and
			// show an indicator. Rotation likewise restarts as face-towards-user on every
			// placement.
			m_orientation = PlaneOrientation.NotSet;

		}

		private void Update()
		{
			// Once placed, nothing runs per frame until RepositionRoom calls PreparePlacement.
			if (m_isPlaced)
				return;

			if (m_firstPlaneFound)
				UpdatePlacementPose();
			else
				LookForFirstPlane();

			// The twist check stops once TwistFinger is chosen, since only PreparePlacement sets
			// the method back.
			if (rotationMethod != RotationMethod.TwistFinger)
				ListenForFingerTwist();
		}

		private void LookForFirstPlane()
		{
			GetPlaneHits_FromScreenCenter();

			// A plane counts as found only when the centre ray hits a plane polygon and the plane
			// manager tracks at least one plane.
			if (m_planeHits_ScreenCenter.Count > 0)
				if (m_planeManager.trackables.count > 0)
					FirstPlaneFound();
		}

		private void FirstPlaneFound()
		{
			m_firstPlaneFound = true;
		}

		private void ListenForFingerTwist()
		{
			// Two touches with either one moving select twist rotation; a single-finger drag is
			// ignored.
			if (Input.touchCount == 2)
				if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
					rotationMethod = RotationMethod.TwistFinger;
		}

		private void UpdatePlacementPose()
		{
			// Unlocked, the pose follows AR planes; locked, it follows the infinite plane placed
			// at the pose held when LockYClicked ran.
			if (m_lockY == false)
			{
				UpdatePlacementPose_ScreenCenter_ARPlanes();
			}
			else
			{
				UpdatePlacementPose_ScreenCenter_InfinitePlane();
			}

			// Runs every frame, so the indicator handler starts a new eased tween toward the
			// latest pose each time.
			indicatorHandler.MoveTo(m_placementPose.position, m_placementPose.rotation);
		}

		private void UpdatePlacementPose_ScreenCenter_ARPlanes()
		{
			GetPlaneHits_FromScreenCenter();

			if (m_planeHits_ScreenCenter.Count > 0)
			{
				if (m_planeManager.trackables.count > 0)
				{
					// The first hit is the nearest plane under the screen centre.
					m_currentPlane = (ARPlane)m_planeHits_ScreenCenter[0].trackable;
					m_currentPlaneHit = m_planeHits_ScreenCenter[0];

					if (!m_currentPlane)
						return;

					if (m_currentPlane.alignment.IsHorizontal())
					{
						ChangeOrientation(PlaneOrientation.Horizontal);
						m_placementPose.position = m_currentPlaneHit.pose.position;
						UpdatePlacementRotation(rotationMethod);
					}
					else if (m_currentPlane.alignment.IsVertical())
					{
						// With vertical planes disabled, a wall hit leaves the previous pose and
						// orientation unchanged.
						if (!m_useVerticalWall)
							return;

						ChangeOrientation(PlaneOrientation.Vertical);
						m_placementPose.position = m_currentPlaneHit.pose.position;

						// Forward is the reversed plane normal, so the pose faces into the wall
						// with world up kept upright; rotationMethod is not applied to walls.
						Quaternion plainRotation = Quaternion.LookRotation(-m_currentPlane.normal, Vector3.up);
						m_placementPose.rotation = plainRotation;
					}
				}
			}
		}

		private void UpdatePlacementPose_ScreenCenter_InfinitePlane()
		{
			// Only colliders on the InfinitePlane layer are hit, so the infinite plane prefab must
			// carry one. Without a hit, the pose keeps its last value.
			if (Physics.Raycast(sessionOrigin.Camera.ViewportPointToRay(screenCenter), out var hitInfo, Mathf.Infinity, LayerMask.GetMask("InfinitePlane")))
			{
				var hitPosition = hitInfo.point;
				m_placementPose.position = hitPosition;
				UpdatePlacementRotation(rotationMethod);
			}
		}

		private void ChangeOrientation(PlaneOrientation _orientation)
		{
			// Indicator and UI switch only when the orientation actually changes, not on every
			// frame.
			if (_orientation == m_orientation) return;

			m_orientation = _orientation;
			indicatorHandler.ShowIndicator(m_orientation, m_hasSelectedWall);
			placementCanvas.ShowPlacementUI(m_orientation, m_hasSelectedWall);
		}

		private void UpdatePlacementRotation(RotationMethod _rotationMethod)
		{
			switch (_rotationMethod)
			{
				case RotationMethod.FaceTowardsUser:
					RotatePoseTowardsUser();
					break;

				case RotationMethod.RotateWithCamera:
					RotatePoseWithCamera();
					break;

				case RotationMethod.TwistFinger:
					RotatePoseWithFingerTwist();
					break;

				default:
					break;
			}
		}

		private void RotatePoseTowardsUser()
		{
			Vector3 camForward = sessionOrigin.Camera.transform.forward;
			// Drops the camera's vertical component and renormalises, e.g. forward (0, -0.6, 0.8)
			// becomes (0, 0, 1), so the pose yaws with the camera but stays level.
			Vector3 camForwardOnPlane = new Vector3(camForward.x, 0, camForward.z).normalized;
			m_placementPose.rotation = Quaternion.LookRotation(camForwardOnPlane);
		}

		private void RotatePoseWithCamera()
		{
			var camUp = sessionOrigin.Camera.transform.up;
			// Uses the camera's up vector projected onto the ground in place of its forward.
			var camUpOnPlane = new Vector3(camUp.x, 0, camUp.z);
			m_placementPose.rotation = Quaternion.LookRotation(camUpOnPlane);
		}

		private void RotatePoseWithFingerTwist()
		{
			if (Input.touchCount == 2)
			{
				Touch touchOne = Input.GetTouch(0);
				Touch touchTwo = Input.GetTouch(1);

				if (touchOne.phase == TouchPhase.Began || touchTwo.phase == TouchPhase.Began)
				{
					// A newly placed finger starts a fresh reference vector between the two
					// touches.
					m_startVector = touchTwo.position - touchOne.position;
				}

				if (touchOne.phase == TouchPhase.Moved || touchTwo.phase == TouchPhase.Moved)
				{
					m_currVector = touchTwo.position - touchOne.position;

					// Turns by the change in finger angle since the last frame. E.g. from (100, 0)
					// to (0, 100) is +90 degrees, turning yaw 30 into -60. The start vector then
					// advances, so each frame's turn is incremental.
					float singleAngle = Vector2.SignedAngle(m_startVector, m_currVector);
					m_placementPose.rotation = Quaternion.Euler(0f, m_placementPose.rotation.eulerAngles.y - singleAngle, 0f);

					m_startVector = m_currVector;
				}
			}
		}

		private void PlacementRequested()
		{
			// A wall hit takes two presses: the first stores the wall, and the second, once the
			// orientation is no longer Vertical, places. Pressing again over a wall overwrites the
			// stored wall pose.
			if (m_orientation == PlaneOrientation.Vertical)
				EnableFloorSelectionStep();
			else
				PlaceWall();
		}

		private void EnableFloorSelectionStep()
		{
			m_hasSelectedWall = true;
			indicatorHandler.ShowIndicator(m_orientation, m_hasSelectedWall);
			placementCanvas.ShowPlacementUI(m_orientation, m_hasSelectedWall);

			// The wall pose is kept; the floor picked next supplies only its height.
			m_tempWallPose = m_placementPose;
		}

		private void PlaceWall()
		{
			// Must come first, because VisualizeWall and AnchorSpace3D read the pose the service
			// now holds.
			UpdatePlacementService();

			indicatorHandler.HideAllIndicators(false);
			wallVisualization.VisualizeWall(m_placementService.Position, m_placementService.Rotation);
			m_isPlaced = true;
			space3D.SetActive(true);
			m_placementService.AnchorSpace3D();

			TogglePlaneDetection(false);
			placementCanvas.gameObject.SetActive(false);

			// Not awaited, so placement finishes before the room join completes.
			TryJoinPhotonRoom();
		}

		private async void TryJoinPhotonRoom()
		{
			// Skipped when already in a room. A failed join or create sends the user back to the
			// project list and closes to the menu.
			if (!PhotonNetwork.InRoom)
			{
				m_progressMonitorService.ProgressType = Talneto.LanraTix.Platform.Unity.Services.ProgressType.SETUPPHOTONROOM;
				if (!await m_projectService.JoinOrCreateRoomAsync(m_projectService.IsCollaboration(), m_projectService.GetWorkSpace()))
				{
					ARGeologyMenuNavigation.SetState(MenuNavigationStateEnum.ProjectList);
					ARGeologyMenuNavigation.Close(SceneNavigationStateEnum.Menu);
				}
			}
		}

		private void GetPlaneHits_FromScreenCenter()
		{
			// Converts the viewport centre to pixels, e.g. (540, 1170) on a 1080 x 2340 screen.
			// PlaneWithinPolygon limits hits to inside detected plane boundaries.
			Vector3 point = sessionOrigin.Camera.ViewportToScreenPoint(screenCenter);
			m_raycastManager.Raycast(point, m_planeHits_ScreenCenter, TrackableType.PlaneWithinPolygon);
		}

		#region repositioning, placement service, plane detection, skip

		public void RepositionRoom()
		{
			PreparePlacement();
			// Hides the placed space until the next placement; PreparePlacement has already
			// re-enabled plane detection and the canvas.
			space3D.SetActive(false);
		}

		private void UpdatePlacementService()
		{
			if (SkipPlacement())
			{
				m_placementService.Position = placementConfig.Space3DPosition_EditorAR;
				m_placementService.Rotation = Quaternion.identity;
				return;
			}

			if (m_hasSelectedWall)
			{
				// Combines the stored wall's X, Z and rotation with the floor's height, e.g. wall
				// (2, 1.5, 3) and floor (0.5, 0, 1) give (2, 0, 3).
				Vector3 wallPosition = new Vector3(m_tempWallPose.position.x, m_placementPose.position.y, m_tempWallPose.position.z);
				m_placementService.Position = wallPosition;
				m_placementService.Rotation = m_tempWallPose.rotation;
			}
			else
			{
				m_placementService.Position = m_placementPose.position;
				m_placementService.Rotation = m_placementPose.rotation;
			}
		}

		#endregion

		private void TogglePlaneDetection(bool isOn)
		{
			m_planeManager.enabled = isOn;

			// Also sets already tracked planes active or inactive, so existing plane visuals
			// follow the toggle.
			foreach (var plane in m_planeManager.trackables)
			{
				plane.gameObject.SetActive(isOn);
			}
		}

		private bool SkipPlacement()
		{
			// True only in the editor with the remote option off; device builds never skip.
			return Application.isEditor && !arFoundationRemoteEnabled;
		}

		public bool IsMeshSubsystemSupported()
		{
			List<XRMeshSubsystem> meshSubsystems = new();
			SubsystemManager.GetSubsystems(meshSubsystems);
			// Any registered XR mesh subsystem counts as support, whether or not it is running.
			return meshSubsystems.Any();
		}

		#region Lock Y

		private void LockYClicked()
		{
			m_lockY = true;
			lockYButton.Lock();

			// Plane detection pauses while the height is locked; the pose now comes from the
			// infinite plane.
			TogglePlaneDetection(false);
			SetInfinitePlane();
		}

		private void UnlockYClicked()
		{
			m_lockY = false;
			lockYButton.Unlock();

			TogglePlaneDetection(true);
			m_infinitePlaneInstance.SetActive(false);
		}

		private void SetInfinitePlane()
		{
			// Created once at the current pose and reused afterwards, so later locks only
			// reactivate and move it.
			if (m_infinitePlaneInstance == null)
				m_infinitePlaneInstance = Instantiate(infinitePlanePrefab, m_placementPose.position, m_placementPose.rotation);
			else
			{
				m_infinitePlaneInstance.SetActive(true);
				m_infinitePlaneInstance.transform.position = m_placementPose.position;
				m_infinitePlaneInstance.transform.rotation = m_placementPose.rotation;
			}
		}

		#endregion
	}
}
