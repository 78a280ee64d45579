/*
 * Shows the log panel button and setting text only when at least one active well bore has a log.
 * It refreshes in Awake and on every change to the active well bore list until destroyed.
 */
using Talneto.LanraTix.Geology.MRTK.Tools;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.CoreTable.Scripts
{
    public class CoreTableLogFilterButton : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_logPanelButton;
        [SerializeField]
        private GameObject m_settingText;

        private IWellCoreTableTool m_wellCoreTableTool;

        [Inject]
        private void Construct(IWellCoreTableTool wellCoreTableTool)
        {
            m_wellCoreTableTool = wellCoreTableTool;
        }

        private void Awake()
        {
            UpdateButton(m_wellCoreTableTool.Table.activeWellBoreViewModels);
            // Subscribed in Awake rather than OnEnable, so updates continue while the object is
            // disabled.
            m_wellCoreTableTool.OnActiveWellBoresChanged += UpdateButton;
        }

        private void OnDestroy()
        {
            m_wellCoreTableTool.OnActiveWellBoresChanged -= UpdateButton;
        }

        private void UpdateButton(List<WellBoreViewModel> list)
        {
            List<LogViewModel> logs = new List<LogViewModel>();
            foreach (var wellBore in list)
            {
                foreach (var log in wellBore.Logs)
                {
                    if (logs.Contains(log))
                    {
                        continue;
                    }
                    logs.Add(log);
                }
            }
            // An empty well bore list, or bores without logs, hides both objects.
            m_logPanelButton.SetActive(logs.Count > 0);
            m_settingText.SetActive(logs.Count > 0);
        }
    }
}
