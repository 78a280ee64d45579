/*
 * Relays compass point-of-interest changes to listeners through events. AddPoI and RemovePoI only
 * raise their events, so listeners hold the actual compass state. The service subscribes to
 * project view model changes in its constructor and adds a point for the project whenever a view
 * model becomes current; Dispose removes that subscription.
 */
using System;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Compass.Services
{
    public class CompassService : ICompassService, IDisposable
    {
        public int ProjectCloseCallbackIndex => 0;
        
        public event Action<PointOfInterest> CompassPoIAdded;
        public event Action<string> CompassPoIRemoved;
        public event Action ClearCompass;

        private IPlayerService m_playerService;
        private IProjectService m_projectService;
        private ColorSettings m_uiColorSettings;

        public CompassService(IPlayerService playerService, IProjectService projectService, ColorSettings uiColorSettings)
        {
            m_playerService = playerService;
            m_projectService = projectService;
            m_uiColorSettings = uiColorSettings;
            m_projectService.ProjectViewModelChanged += OnProjectViewModelChanged;
        }

        public void AddPoI(PointOfInterest pointOfInterest)
        {
            CompassPoIAdded?.Invoke(pointOfInterest);
        }

        public void RemovePoI(string id)
        {
            CompassPoIRemoved?.Invoke(id);
        }
        
        private void OnProjectViewModelChanged(object sender, ProjectViewModelChanged e)
        {
            // A change to a null view model adds nothing.
            if (e.CurrentProjectViewModel != null)
            {
                // The project name serves as both ID and display name, so RemovePoI must be given
                // that name to remove this point; the pointer follows the project collection's
                // transform and uses the configured blue, whose alpha the PointOfInterest
                // constructor clears.
                var pointOfInterest = new PointOfInterest(
                    m_projectService.ProjectName,
                    m_projectService.ProjectCollection.transform,
                    m_projectService.ProjectName,
                    m_uiColorSettings.LanraTixBlue
                );
                CompassPoIAdded?.Invoke(pointOfInterest);
            }
        }

        public void Dispose()
        {
            m_projectService.ProjectViewModelChanged -= OnProjectViewModelChanged;
        }
    }
}
