/*
 * Creates information point objects from the prefab in the asset references given to the
 * constructor, not from the geology resources, and makes each one selectable.
 */
using System;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.InformationPoints;
using Talneto.LanraTix.Platform.Unity.Settings;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class InformationPointGameObjectFactory : GameObjectFactory<InformationPointViewModel, InformationPointViewModelConnection>
    {

        protected AssetReferencesScriptable m_assets;

        public InformationPointGameObjectFactory(AssetReferencesScriptable assets)
        {
            m_assets = assets;
        }

        /// <summary>
        /// This public entry calls the protected Create directly, so code outside the factory
        /// hierarchy can get a bare selectable point.
        /// </summary>
        public virtual GameObject CreatePoint(InformationPointViewModel viewModel)
        {
            return Create(viewModel);
        }

        protected override GameObject Create(InformationPointViewModel viewModel)
        {
            GameObject gameObject = Instantiate(m_assets.InformationPointPrefab);
            AddSelectable(gameObject, viewModel);
            return gameObject;
        }
    }
}
