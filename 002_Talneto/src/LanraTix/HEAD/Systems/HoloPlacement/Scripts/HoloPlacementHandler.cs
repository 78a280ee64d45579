/*
 * Places the 3D space and plays a wall reveal at the same pose. Zenject's Construct stores the
 * services, the application type and a placement configuration. On any application type other than
 * HoloLens, Start places the space at the configured Oculus position with identity rotation.
 * PlaceSpace3D writes the pose into the placement service unless colocation is active, anchors the
 * space, runs the wall animation and then updates the hand control and guidance text.
 */
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Systems.Colocation;
using UnityEngine;
using Zenject;
using Talneto.LanraTix.Platform.Unity.Settings;

namespace Talneto.LanraTix.HEAD.Systems.HoloPlacement.Scripts
{
    public class HoloPlacementHandler : MonoBehaviour
    {
        public WallVisualization wallVisualization;
        public HoloTapToPlaceWall holoTapToPlaceWall;
        public HoloTapToPlaceFloor holoTapToPlaceFloor;
        public GameObject guidanceText;

        public GameObject space3D;
        public GameObject HandControl;

        private Vector3 m_wallLocation;
        private Quaternion m_wallRotation;

        private IProjectService m_projectService;
        private IPlacementService m_placementService;
        private IColocationService m_colocationService;
        private ApplicationType m_applicationType;

        public object colocationService { get; private set; }
        private PlacementConfiguration placementConfig;

        [Inject]
        private void Construct(
            IProjectService projectService,
            IPlacementService placementService,
            ISettingsService settingsService,
            IColocationService colocationService,
            ApplicationType applicationType,
            IPlacementSettings placementSettings)
        {
            m_projectService = projectService;
            m_placementService = placementService;
            m_colocationService = colocationService;
            m_applicationType = applicationType;
            // The configuration is fetched once here and read later in Start.
            placementConfig = placementSettings.GetPlacementConfiguration();
        }

        private void Start()
        {
            if (m_applicationType != ApplicationType.HOLOLENS)
            {
                PlaceSpace3D(placementConfig.Space3DPosition_Oculus, Quaternion.identity);
            }
        }

        private void PlaceSpace3D(Vector3 _position, Quaternion _rotation)
        {
            bool isColocationActive = m_colocationService.IsColocationActive;
            Debug.Log($"PlaceSpace3D. position: {_position}. rotation: {_rotation.eulerAngles}.");
            space3D.SetActive(true);

            // While colocation is active, the service's current position and rotation are kept and
            // only anchored. The wall visualization still uses the passed pose.
            if (!isColocationActive)
            {
                m_placementService.Position = _position;
                m_placementService.Rotation = _rotation;
            }
            m_placementService.AnchorSpace3D();

            wallVisualization.transform.SetPositionAndRotation(_position, _rotation);
            wallVisualization.gameObject.SetActive(true);

            // The wall object is turned on for the reveal and turned off again when the reveal and
            // its fade complete.
            wallVisualization.VisualizeWall(() =>
            {
                wallVisualization.gameObject.SetActive(false);
            });

            // The hand control is turned on only when no project collection is loaded; nothing
            // here turns it off.
            if (m_projectService.ProjectCollection == null)
            {
                HandControl.SetActive(true);
            }

            guidanceText.SetActive(false);
        }
    }
}
