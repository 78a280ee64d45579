/*
 * Creates a well bore from the prefab looked up in the global service container and makes it
 * selectable. Once creation finishes, the well bore is selected automatically if it sits under an
 * admin connection whose object is named Well Designs.
 */
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Factories;

using Talneto.LanraTix.Platform.Unity.Selection;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class WellBoreGameObjectFactory : GameObjectFactory<WellBoreViewModel, WellBoreViewModelConnection>
    {
        protected override GameObject Create(WellBoreViewModel viewModel)
        {
            var prefab = ServiceContainer.Instance.GetService<IGeologyResourcesService>().Prefabs.WellBorePrefab;
            GameObject gameObject = Object.Instantiate(prefab);

            AddSelectable(gameObject, viewModel);
            return gameObject;
        }

        protected override void FinishedCreatingObject(GameObject gameObject, WellBoreViewModelConnection connection)
        {
            base.FinishedCreatingObject(gameObject, connection);
            // GetComponentInParent also checks the object itself. With no admin connection found,
            // the name is null and nothing is selected.
            var adminviewmodel = gameObject.GetComponentInParent<Talneto.LanraTix.Platform.Unity.Connections.AdminViewModelConnection>();
            var adminName = adminviewmodel?.name;

            if (adminName == "Well Designs"){
                var selectable = gameObject.GetComponent<Selectable>();
                // Selection happens only if the object carries a Selectable.
                if(selectable){
                    m_selectService.SetSelection(selectable);
                }
            }
        }
    }
}
