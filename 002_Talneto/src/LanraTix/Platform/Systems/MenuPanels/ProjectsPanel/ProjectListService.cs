/*
 * Holds the current project category list and a list of project filters. It raises events when the
 * list changes or a filter is added or removed.
 */
using System;
using System.Collections.Generic;
using Talneto.LanraTixPlatform.Systems.MenuPanels.ProjectsPanel.Scripts.Filters;

namespace Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel
{
    public class ProjectListService : IProjectListService
    {
        public event Action<ProjectsList> ProjectListChanged;

        public event Action<ProjectFilter> FilterAdded;

        public event Action<ProjectFilter> FilterRemoved;

        private List<ProjectFilter> m_filters = new List<ProjectFilter>();

        public IReadOnlyList<ProjectFilter> Filters => m_filters;

        public ProjectsList CurrentList { get; private set; }

        public void SetCategoryList(ProjectsList list)
        {
            // Setting the same list again raises no event.
            if (this.CurrentList == list) return;

            CurrentList = list;
            ProjectListChanged?.Invoke(list);
        }

        public void AddFilter(ProjectFilter filter)
        {
            if (m_filters.Contains(filter))
            {
                // A filter equal to one already held replaces it in place, so the order is kept;
                // FilterAdded fires either way.
                m_filters[m_filters.IndexOf(filter)] = filter;
            }
            else
            {
                m_filters.Add(filter);
            }
            FilterAdded?.Invoke(filter);
        }

        public void RemoveFilter(ProjectFilter filter, bool sendEvent = true)
        {
            if (m_filters.Contains(filter))
            {
                m_filters.Remove(filter);
            }
            // The event fires even when the filter was not present; pass false to remove silently.
            if (sendEvent)
            {
                FilterRemoved?.Invoke(filter);
            }
        }
    }
}
