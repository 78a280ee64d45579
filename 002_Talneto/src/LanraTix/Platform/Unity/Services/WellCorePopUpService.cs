/*
 * Tracks well core pop-ups and their labels in the scene, creates or toggles them on request, and
 * saves and restores them with a project. Spawned helpers register through AddToDictionary and
 * AddLabelToDictionary. Creation waits until a label for the core is registered, because the spawn
 * needs that label's key. On load, ConvertBack passes the saved pop-ups to
 * AddSerializedWellCorePopUp, which updates existing helpers, records unseen ones in m_newPopUps
 * and spawns them on the master client only, then hides any helper missing from the saved list.
 * Saving writes only the active pop-ups, and a unit system change refreshes every helper's labels.
 */
using Assets.Talneto.LanraTixPlatform.Platform.Unity.Serialization;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Factories;
using Talneto.LanraTix.Geology.Unity.Serialization;
using Talneto.LanraTix.Geology.Unity.Viewer.Label;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Platform.Unity.PopUps;
using Talneto.LanraTix.Platform.Unity.Serialization;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.PopUpPanels;
using Talneto.LanraTix.Platform.Unity.Utils;
using Photon.Pun;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Services
{
    public class WellCorePopUpService : IWellCorePopUpService, IJSonSerializationHandler
    {
        /// <summary>
        /// Rebuilt on every read from the registered helpers, keeping only pop-ups that report
        /// IsActive; Convert saves exactly this list.
        /// </summary>
        public List<WellCorePopUp> ActivePopUps
        {
            get
            {
                return m_createdPopUps.Values
                    .Select(popUp => popUp.WellCorePopUp)
                    .Where(popUp => popUp.IsActive)
                    .ToList();
            }
        }
        private IUnitSystemService m_unitSysteService;
        private IProjectService m_projectService;

        /// <summary>
        /// Keyed by pop-up ID, which for newly created pop-ups is the core's ItemId, so there is
        /// one helper per core.
        /// </summary>
        private Dictionary<string, WellCorePopUpHelper> m_createdPopUps = new Dictionary<string, WellCorePopUpHelper>();
        /// <summary>
        /// Keyed by each label's Key; CreatePopUpGameObject looks labels up by the core's ItemId,
        /// so a pop-up only spawns once a label exists under that key.
        /// </summary>
        private Dictionary<string, WellCoreLabelHelper> m_createdLabels = new Dictionary<string, WellCoreLabelHelper>();

        /// <summary>
        /// Saved pop-ups that had no helper when a project was loaded; GetWellCorePopUp still finds
        /// them before they are spawned.
        /// </summary>
        private Dictionary<string, WellCorePopUp> m_newPopUps = new Dictionary<string, WellCorePopUp>();
        public int ProjectCloseCallbackIndex { get; } = 100;

        public WellCorePopUpService(IProjectService projectService, IUnitSystemService unitSystemService)
        {
            m_projectService = projectService;
            m_unitSysteService = unitSystemService;
            // The subscription is removed again in Dispose.
            m_unitSysteService.UnitSystemChanged += OnUnitSystemChanged;
        }
        
        public bool GetHelperExistsInScene(string Id, out WellCorePopUpHelper helper)
        {
            return m_createdPopUps.TryGetValue(Id, out helper);
        }
        
        public bool GetWellCorePopUp(string ID, out WellCorePopUp wellCorePopUp)
        {
            // Searches the helpers' pop-ups first and the pending saved pop-ups second; the first
            // ID match wins, and the out value is null when nothing matches.
            wellCorePopUp = m_createdPopUps
                .Where(popUpHelper => popUpHelper.Value.WellCorePopUp != null).Select(popUpHelper => popUpHelper.Value.WellCorePopUp)
                .Concat(m_newPopUps.Values)
                .FirstOrDefault(popUp => popUp.ID == ID);

            return wellCorePopUp != null;
        }

        private void OnUnitSystemChanged(object sender, UnitSystemEventArgs e)
        {
            UpdateUnitSystemLabels();
        }

        private string GetCoreID(Geology.Core.Objects.Core core)
        {
            return core.ItemId;
        }

        public void CreatePopUp(Vector3 location, Geology.Core.Objects.Core core)
        {
            CreatePopUpAsync(location, core);
        }

        /// <summary>
        /// async void, so CreatePopUp cannot await it and exceptions are not passed back to that
        /// caller.
        /// </summary>
        private async void CreatePopUpAsync(Vector3 location, Geology.Core.Objects.Core core)
        {
            // A pop-up that already exists for this core is toggled instead of spawned again, and
            // only after this client gains network ownership of its object.
            if (m_createdPopUps.TryGetValue(GetCoreID(core), out WellCorePopUpHelper popUp))
            {
                if (await GenericNetworkManager.Instance.RequestOwnership(popUp.gameObject))
                {
                    // Flips the visibility of the inner PopUp object, not of the helper's own game
                    // object.
                    popUp.SetToggleState(!popUp.PopUp.gameObject.activeSelf);
                }
            }
            else
            {
                // Converts the world-space location into a position local to the project
                // collection before passing it on.
                Vector3 parentPosition = m_projectService.ProjectCollection.transform.InverseTransformPoint(location);
                await CreatePopUpGameObject(core, parentPosition, true);
            }
        }

        /// <summary>
        /// Creates a game object based on a saved WellCorePopUp instance.
        /// This is called when deserializing a project that contains saved well core popups.
        /// </summary>
        /// <param name="core">The core related to the well core popup.</param>
        /// <param name="popUpPosition">The positions of the popup under the project.</param>
        /// <param name="isParented">A boolean whether these popups are parented to the project collection of wellcorepopups or in a extra collection</param>
        private async Task CreatePopUpGameObject(Geology.Core.Objects.Core core, Vector3 popUpPosition, bool isParented)
        {
            string coreID = GetCoreID(core);

 
            // When ownership is granted, this branch toggles the helper's whole game object and
            // returns; otherwise execution continues to the spawn path below.
            if (m_createdPopUps.TryGetValue(coreID, out WellCorePopUpHelper popUp))
            {
                if (await GenericNetworkManager.Instance.RequestOwnership(popUp.gameObject))
                {
                    popUp.gameObject.SetActive(!popUp.gameObject.activeSelf);
                    return;
                }
            }

            //This is needed since some core has the same is but not necessary the same coreID. The following code
            //lines fetch the the corrected label key using the coreId as the name. 
            if (await UnityThreadHelperService.WaitUntil(() => m_createdLabels.ContainsKey(GetCoreID(core))))
            {
                string coreLabelKey = m_createdLabels[GetCoreID(core)].Key;
                // The factory receives both the core ID and the label's own key, and the two may
                // differ.
                await new PopUpNetworkObjectFactory().SpawnNetworkedPopUp(core, coreID, coreLabelKey, isParented);
            }
        }

        /// <summary>
        /// Registering a second helper under an existing ID replaces the first and logs a warning;
        /// the replaced helper's game object is not destroyed here.
        /// </summary>
        public void AddToDictionary(WellCorePopUp wellCorePopUp, WellCorePopUpHelper popUpNew)
        {
            if (!m_createdPopUps.ContainsKey(wellCorePopUp.ID))
            {
                m_createdPopUps.Add(wellCorePopUp.ID, popUpNew);
            }
            else
            {
                m_createdPopUps[wellCorePopUp.ID] = popUpNew;
                Debug.LogWarning($"Key {wellCorePopUp.ID} already exists in PopUp dictionary, overwriting value...");
            }
        }

        /// <summary>
        /// Follows the same replace-and-warn rule as AddToDictionary, keyed by label.Key.
        /// </summary>
        public void AddLabelToDictionary(WellCoreLabelHelper label)
        {
            if (m_createdLabels.ContainsKey(label.Key))
            {
                m_createdLabels[label.Key] = label;
                Debug.LogWarning($"Key {label.Key} already exists in PopUp dictionary, overwriting value...");
                return;
            }

            m_createdLabels.Add(label.Key, label);
        }

        /// <summary>
        /// Returns null for an unknown key instead of throwing.
        /// </summary>
        public WellCoreLabelHelper RetrieveLabel(string key)
        {
            if (m_createdLabels.ContainsKey(key))
                return m_createdLabels[key];
            else
                return null;
        }

        /// <summary>
        /// Takes a list of serialized WellCorePopUps. Those are intialized and added to a new list.
        /// The new list represents the restored serialized version of the active WellCorePopups.
        /// If the created popups in the scene are not contained in the new list they are deactivated.
        /// </summary>
        /// <param name="wellCorePopUps"></param>
        public async void AddSerializedWellCorePopUp(List<WellCorePopUp> wellCorePopUps)
        {
            // Clearing first means m_newPopUps reflects only the most recent load.
            m_newPopUps.Clear();

            foreach (WellCorePopUp wellCorePopUp in wellCorePopUps)
            {
                //This check is necessary since the ID created for the first project that has been saved might
                //differ from the ID of the core. The cause of this is the fact, that the ID was created without
                //registering the core in the a list of cores. Thus, it's necessary to take the CoreID as the ID
                //if this part for the ID matches.
                Geology.Core.Objects.Core core = await wellCorePopUp.GetCore();

                // A saved ID built as the prefix "PopUp_" followed by the well bore name, the core
                // name and the Md text after RemoveLocalPreferences, joined with underscores, is
                // rewritten to the core's ItemId so it matches the keys in m_createdPopUps.
                if (wellCorePopUp.ID == "PopUp_" + core.WellBore.Name + "_" + core.Name + "_" + core.Md.ToString().RemoveLocalPreferences())
                {
                    wellCorePopUp.ID = GetCoreID(core);
                }

                // An existing helper takes the saved state in place; an unknown ID becomes a
                // pending entry.
                if (m_createdPopUps.TryGetValue(wellCorePopUp.ID, out WellCorePopUpHelper helper))
                {
                    helper.UpdateWellCore(wellCorePopUp);
                }
                else
                {
                    m_newPopUps.Add(wellCorePopUp.ID, wellCorePopUp);

                    // Every client records the pending pop-up, but only the master client goes on
                    // to spawn it, so a single client creates each networked pop-up.
                    if (!PhotonNetwork.IsMasterClient)
                        continue;

                    Geology.Core.Objects.Core popUpCore = await wellCorePopUp.GetCore();
                    await CreatePopUpGameObject(popUpCore, wellCorePopUp.PlacementPosition, wellCorePopUp.IsParented);
                }
            }

            // Any helper whose ID is missing from the saved list is hidden with Toggle(false), not
            // destroyed. The comparison sees the IDs rewritten above, because the saved objects
            // were changed in place.
            foreach (KeyValuePair<string, WellCorePopUpHelper> popUpHelper in m_createdPopUps)
            {
                WellCorePopUp savedPopUp = wellCorePopUps.FirstOrDefault(popUp => popUp.ID == popUpHelper.Key);

                if (savedPopUp == null)
                {
                    popUpHelper.Value.Toggle(false);
                }
            }
        }
        
        /// <summary>
        /// Looks up each helper's pop-up by ID and rebuilds its labels from the core. Because this
        /// is async void, the event handler returns before the updates finish.
        /// </summary>
        private async void UpdateUnitSystemLabels()
        {
            foreach (string popupId in m_createdPopUps.Keys)
            {
                GetWellCorePopUp(popupId, out WellCorePopUp popUp);

                var core = await popUp.GetCore();
                m_createdPopUps[popupId].UpdateLabels(core);
            }
        }

        /// <summary>
        /// Destroys every helper's game object and then empties all three dictionaries;
        /// OnProjectClose does the same.
        /// </summary>
        public void Reset()
        {
            foreach (WellCorePopUpHelper popUp in m_createdPopUps.Values)
            {
                UnityEngine.GameObject.Destroy(popUp.gameObject);
            }

            ClearService();
        }
        
        private void ClearService()
        {
            m_createdPopUps.Clear();
            m_createdLabels.Clear();
            m_newPopUps.Clear();
        }

        public void OnProjectClose()
        {
            foreach (WellCorePopUpHelper popUp in m_createdPopUps.Values)
            {
                UnityEngine.GameObject.Destroy(popUp.gameObject);
            }
            ClearService();
        }

        /// <summary>
        /// Only unsubscribes from unit system changes; the dictionaries and scene objects are left
        /// untouched.
        /// </summary>
        public void Dispose()
        {
            if (m_unitSysteService != null)
            {
                m_unitSysteService.UnitSystemChanged -= OnUnitSystemChanged;
                m_unitSysteService = null;
            }
        }

        /// <summary>
        /// Unlike Reset, this keeps every helper and only calls Reset(true, true) on each one.
        /// </summary>
        public void ResetToDefaults()
        {
            foreach (WellCorePopUpHelper popUp in m_createdPopUps.Values)
                popUp.Reset(true, true);
        }
        
        //This is needed since pop ups the creation or deactication of pop ups through
        //the base line z client is not instantiated as objects, but as a serialization instances.
        //This means that during a project it gets harder to track the state the client has initialized
        //in one run of the program. This is mainly handled on the server side by saving the serialized
        //client version alongside the serialized project version on the server. The client then, once the
        //project is being reopened, creates all popup client on its own, if they do not exist already 
        public System.Type GetDtoType()
        {
            return typeof(WellCorePopUpServiceDto);
        }

        public string ProvideID()
        {
            return "WellCorePopUpService";
        }
        
        /// <summary>
        /// Declaring all popups as a dto.
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public IDto Convert(IDto dto)
        {
            // An explicit cast, so passing a different DTO type throws InvalidCastException;
            // ConvertBack uses the same cast.
            WellCorePopUpServiceDto popUpServiceDto = (WellCorePopUpServiceDto) dto;
            
            // Assigns a new list snapshot from ActivePopUps, so later scene changes do not alter
            // the DTO.
            popUpServiceDto.WellCorePopUps = ActivePopUps;
            
            return popUpServiceDto;
        }
        
        public void ConvertBack(object dto)
        {
            WellCorePopUpServiceDto popUpServiceDto = (WellCorePopUpServiceDto) dto;

            // AddSerializedWellCorePopUp is async void, so restoring continues after ConvertBack
            // returns.
            AddSerializedWellCorePopUp(popUpServiceDto.WellCorePopUps);
        }
    }
}
