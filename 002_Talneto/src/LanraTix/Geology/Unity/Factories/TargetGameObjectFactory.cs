/*
 * Creates well target markers from the target prefab and makes them selectable. InitTransform then
 * shifts each marker by its grandparent's local position, scales it to half the scaling factor,
 * colours it and registers its renderer as clippable.
 */
using System;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Selection;

using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class TargetGameObjectFactory : GameObjectFactory<TargetViewModel, TargetViewModelConnection>
    {
        protected IDisplayService m_displayService;

        public TargetGameObjectFactory(IDisplayService displayService)
        {
            m_displayService = displayService;
        }
        protected override GameObject Create(TargetViewModel viewModel)
        {
            GameObject gameObject = Instantiate(m_grs.Prefabs.TargetPrefab) ?? throw new InvalidOperationException("Target GameObject creation failed");
            AddSelectable(gameObject, viewModel);
            return gameObject;
        }

        protected override void InitTransform(GameObject gameObject, TargetViewModel viewModel)
        {
            base.InitTransform(gameObject, viewModel);

            // For example, a scaling factor of 4 gives a uniform scale of 2.
            float scale = (float)m_scalingService.GetScalingFactor();
            scale /= 2f;
            // This needs both a parent and a grandparent; otherwise the access throws.
            gameObject.transform.localPosition =
                gameObject.transform.localPosition - gameObject.transform.parent.parent.transform.localPosition;
            var scaleVector = new Vector3(scale, scale, scale);
            
            gameObject.transform.localScale = scaleVector;
            Renderer renderer = gameObject.GetComponent<Renderer>();
            // This is a reference comparison: the first target in the item's well design is cyan
            // and every other target is yellow. The design's target list must hold at least one
            // entry.
            if (viewModel.Item == viewModel.Item.WellDesign.Targets[0])
            {
                m_displayService.SetColor(renderer, Color.cyan);
            }
            else
            {
                m_displayService.SetColor(renderer, Color.yellow);
            }
            m_displayService.RegisterAsClippable(renderer);
        }
    }
}
