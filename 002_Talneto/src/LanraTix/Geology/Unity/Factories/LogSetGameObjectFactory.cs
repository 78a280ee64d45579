/*
 * Instantiates a log set, makes it selectable and makes sure it carries a LogSetTargetsRefresher.
 * It then points the ReferredSelectable of every member log that already has a connection at the
 * set's Selectable.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTixPlatform.Platform.Unity.Extensions;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Selection;

using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class LogSetGameObjectFactory : GameObjectFactory<LogSetViewModel, LogSetViewModelConnection>
    {
        protected override GameObject Create(LogSetViewModel viewModel)
        {
            GameObject gameObject = Instantiate(m_grs.Prefabs.LogSetPrefab);
            var selectable  = AddSelectable(gameObject, viewModel);
            // GetOrAdd avoids adding a second refresher if the prefab already has one.
            selectable.gameObject.GetOrAddComponent<LogSetTargetsRefresher>();
            foreach (LogViewModel logViewModel in viewModel.LogViewModels)
            {
                // Logs without a connection yet are skipped; their own factory links them to the
                // set when they are created.
                if (logViewModel.TryGetViewModelConnection<LogViewModelConnection>(out var connection))
                {
                    connection.GetComponent<Selectable>().ReferredSelectable = selectable;
                }
            }
            
            return gameObject;
        }
    }
}
