/*
 * Builds one toggle per distinct log across the core table's active well bores. The whole list is
 * rebuilt each time that set changes while this object is enabled. OnEnable rebuilds from the
 * table's current list before subscribing. Each toggle's click adds or removes its log ID in the
 * active core logs of the well bore where that log was first found.
 */
using Talneto.LanraTix.Geology.MRTK.Tools;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.CoreTable.Scripts
{
    public class CoreTableLogFilter : MonoBehaviour
    {
        [SerializeField]
        private CoreTableSettingToggle m_genericButtonPrefab;
        [SerializeField]
        private Transform m_buttonParent;

        private IWellCoreTableTool m_wellCoreTableTool;

        [Inject]
        private void Construct(IWellCoreTableTool wellCoreTableTool)
        {
            m_wellCoreTableTool = wellCoreTableTool;
        }

        private void OnEnable()
        {
            UpdateLogs(m_wellCoreTableTool.Table.activeWellBoreViewModels);
            m_wellCoreTableTool.OnActiveWellBoresChanged += UpdateLogs;
        }

        private void OnDisable()
        {
            m_wellCoreTableTool.OnActiveWellBoresChanged -= UpdateLogs;
        }

        private void UpdateLogs(List<WellBoreViewModel> list)
        {
            // Old buttons are destroyed first so a rebuild never leaves stale or duplicate
            // entries.
            m_buttonParent.DestroyChildren();
            List<LogViewModel> logs = new List<LogViewModel>();
            foreach (var wellBore in list)
            {
                foreach (var log in wellBore.Logs)
                {
                    // A log already listed under an earlier well bore is skipped, so it gets a
                    // single button.
                    if (logs.Contains(log))
                    {
                        continue;
                    }
                    logs.Add(log);
                    var obj = Instantiate(m_genericButtonPrefab, m_buttonParent);
                    string logItemID = (string)log.Item.ItemId;
                    // The closure captures this well bore and the log ID. If a log is shared by
                    // bores A and B and listed under A, clicking it toggles only A's active core
                    // logs.
                    obj.Initialize(wellBore, log, () =>
                    {
                        if (wellBore.IsCoreLogActive(logItemID))
                        {
                            wellBore.RemoveAndSyncActiveCoreLogs(logItemID);
                        }
                        else
                        {
                            wellBore.AddAndSyncActiveCoreLogs(logItemID);
                        }
                    });
                }
            }
        }
    }
}
