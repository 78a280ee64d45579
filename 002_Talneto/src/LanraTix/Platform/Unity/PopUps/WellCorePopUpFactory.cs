using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.UIControl.PopUpPanels;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Platform.Unity.PopUps
{
    /// <summary>
    /// Builds the panel of one well core pop-up: attached to its core label, filled with the core's
    /// images, and placed and shown as the pop-up's saved state says.
    /// </summary>
    public class WellCorePopUpFactory
    {
        private const string k_prefabPath = @"Prefabs\PopUps\WellCorePopUp";

        private readonly WellCorePopUp m_popUp;
        private readonly BZProjectFactory m_factory;

        public WellCorePopUpFactory(WellCorePopUp popUp, BZProjectFactory factory)
        {
            m_popUp = popUp;
            m_factory = factory;
        }

        public async Task<WellCorePopUpHelper> Create()
        {
            var core = await m_popUp.GetCore();
            var helper = m_factory.Create(Resources.Load(k_prefabPath)).GetComponent<WellCorePopUpHelper>();
            helper.Label = m_popUp.LabelName;
            helper.transform.SetParent(await helper.GetFollowerTransform(), false);
            helper.AddTextures(core);
            helper.UpdateWellCore(m_popUp);
            return helper;
        }

        public class Factory : PlaceholderFactory<WellCorePopUp, WellCorePopUpFactory>
        {
        }
    }
}
