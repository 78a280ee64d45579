using System.Linq;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Unity.Services
{
    public class UserProjectPermissionsService : IUserProjectPermissionsService
    {
        private readonly ILicenseRightsService m_licenseService;
        private readonly ILanraTixCloudService m_lanraTixCloudService;
        private readonly IProjectService m_projectService;

        public UserProjectPermissionsService(ILicenseRightsService licenseService, ILanraTixCloudService lanraTixCloudService, IProjectService projectService)
        {
            m_licenseService = licenseService;
            m_lanraTixCloudService = lanraTixCloudService;
            m_projectService = projectService;
        }

        public bool IsRole(ProjectMemberType projectMemberType)
        {
            // Matches the signed-in account against the selected project's participants by id.
            return m_projectService.SelectedProject.Participants.FirstOrDefault(participant => participant.Id== m_lanraTixCloudService.Account.Current.Id)?.Type == projectMemberType;
        }

        /// <summary>
        /// Only the project owner can toggle setting between spector mode.
        /// </summary>
        public bool HasPermissionToToggleBetweenSpectatorMode()
        {
            // the project creator has the power :D
            return m_lanraTixCloudService.Projects.ActiveProject != null && m_lanraTixCloudService.Projects.ActiveProject.IsOwner; 
        }

        /// <summary>
        /// Determines whether the current user has permission to create a presentation in the current application context.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the user is allowed to create a presentation; otherwise, <c>false</c>.
        /// </returns>
        public bool HasPresentationCreationPermission()
        {
            // Both the cloud's active project and the selected project must exist before ownership
            // or demo status is read.
            if (m_lanraTixCloudService.Projects.ActiveProject == null) 
            {
                return false; 
            }
            
            if (m_projectService.SelectedProject == null)
            {
                return false;
            }
            
            //The project owner has control over presenations.
            bool isOwner = m_lanraTixCloudService.Projects.ActiveProject.IsOwner;

            //Demo users in demo projects should have control over the close projects view.
            if (!isOwner && m_projectService.SelectedProject.IsDemo)
            {
                // A non-owner in a demo project is decided by admin status alone; presentation
                // license rights are not checked on this path.
                return m_lanraTixCloudService.Account.IsAdmin();
            }

            //The admin/manager can create presentations in their own projects.
            bool licenseOk = m_licenseService.HasUserPresentationCreationRights();
            // Otherwise both the license right and project ownership are required.
            return licenseOk & isOwner;
        }

        public bool CanSave()
        {
            // The null checks come first because IsRole dereferences the participant list. Demo
            // projects and ProjectMemberType3 participants can never save.
            if (m_projectService.SelectedProject == null)
                return false;

            if (m_projectService.SelectedProject.Participants == null)
                return false;

            //Demo users should not be able to save.
            return !m_projectService.SelectedProject.IsDemo &&
                   !IsRole(ProjectMemberType.ProjectMemberType3);
        }
    }
}
