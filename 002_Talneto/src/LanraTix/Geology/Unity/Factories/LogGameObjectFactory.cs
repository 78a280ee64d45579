/*
 * Instantiates a log's prefab and makes it selectable. When the log already has a log set
 * connection, the log's ReferredSelectable is set to that set's Selectable; the log set factory
 * makes the same link from the other side.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Selection;

using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class LogGameObjectFactory : GameObjectFactory<LogViewModel, LogViewModelConnection>
    {
        protected override GameObject Create(LogViewModel logViewModel)
        {
            GameObject gameObject = Instantiate(m_grs.Prefabs.LogPrefab);
            Selectable selectable = AddSelectable(gameObject, logViewModel);

            LogSetViewModelConnection logSetViewModelConnection = logViewModel.LogSetViewModelConnection;
            // Null means there is no set object yet, and the link is then left to the set's
            // factory.
            if(logSetViewModelConnection != null)
            {
                Selectable logSetSelectable = logSetViewModelConnection.GetComponent<Selectable>();
                selectable.ReferredSelectable = logSetSelectable;
            }

            return gameObject;
        }
    }
}
