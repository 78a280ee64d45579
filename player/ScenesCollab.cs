// The sign-in scene's parts for the collaboration jobs: the session and settings controls, the voice components, and the prefabs the room loads (networked user, avatar generator, avatar bodies). Their
// art is missing, so meshes and materials stay blank.
using Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar;
using Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Generating;
using Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Generating.AvatarSDK;
using Assets.Talneto.LanraTixPlatform.Installers;
using Photon.Pun;
using Photon.Voice.PUN;
using Photon.Voice.Unity;
using Talneto.LanraTix.Geology.AR.Controls;
using Talneto.LanraTix.HEAD.SpectatorMode;
using Talneto.LanraTix.Platform.AR.Controls;
using Talneto.LanraTix.Platform.AR.Dialogs;
using Talneto.LanraTix.Platform.Unity.Configurations;
using Talneto.LanraTix.Platform.MRTK.UIControls;
using Talneto.LanraTix.Platform.Unity.Microphone;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Platform.Unity.Networking.Laser;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts.ScreenMainMenu;
using Talneto.LanraTixPlatform.Platform.Unity.Networking.Avatar;
using Talneto.LanraTixPlatform.Systems.MenuPanels.SessionPanel;
using Talneto.LanraTixPlatform.Systems.MenuPanels.SettingsPanel.Scripts;
using Talneto.LanraTix.Platform.Unity.Utils;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the collaboration UI under the given canvas in a fixed order: prefabs first, then
        /// the menu controls, the connection state panel, the annotation UI, and last a separate
        /// Voice object that sits outside the canvas.
        /// </summary>
        private static void BuildCollab(GameObject canvas, FactoryInstaller factoryInstaller)
        {
            // The installer gets the Participant component of the prefab rather than its
            // GameObject. ParticipantPrefab also registers the prefab under "Prefabs/Participant"
            // before returning it.
            Set(factoryInstaller, "m_participantPrefab", ParticipantPrefab().GetComponent<Participant>());
            // Registers the avatar generator, the two avatar bodies and the networked user prefab
            // before any control that might look them up is added.
            PlayerPrefabs();

            var menu = Child(canvas, "CollabMenu");
            // The session panel sorts participants into two sibling containers, "Online" and
            // "Offline". Both are children of the panel's own object.
            var session = Child(menu, "SessionPanel").AddComponent<SessionPanel>();
            Set(session, "m_onlineParticipants", Child(session.gameObject, "Online").transform);
            Set(session, "m_offlineParticipants", Child(session.gameObject, "Offline").transform);
            Toggle<HideAvatarButton>(menu, "HideAvatars");
            Toggle<HideAvatarNamesButton>(menu, "HideAvatarNames");
            Toggle<EnableSpectatorModeToggle>(menu, "SpectatorMode");
            Toggle<OfflineModeToggle>(menu, "OfflineMode");
            var screenMenu = Child(menu, "ScreenMainMenu");
            var buttons = Child(screenMenu, "Buttons");
            Set(screenMenu.AddComponent<ScreenMainMenuButtonCollection>(), "m_buttonCollection", buttons.transform);
            // The array's element type is ShowOnSessionButton, so both toggle types must convert
            // to it. Each entry is the control returned by Toggle<T>, not its GameObject.
            foreach (var toggle in new ShowOnSessionButton[] { Toggle<HandMenuMicrophoneToggle>(buttons, "Microphone"), Toggle<HandMenuLaserToggle>(buttons, "Laser") })
            {
                var button = toggle.gameObject.AddComponent<ScreenMainMenuButton>();
                Set(button, "m_buttonCollection", screenMenu.GetComponent<ScreenMainMenuButtonCollection>());
                // Links both ways: the toggle holds its ScreenMainMenuButton, and that button
                // holds the shared collection.
                Set(toggle, "m_mainMenuButton", button);
            }
            var reset = Child(menu, "ResetRoom");
            // ResetRoomButton and its Button live on the same "ResetRoom" object.
            Set(reset.AddComponent<ResetRoomButton>(), "m_button", reset.AddComponent<Button>());
            var fallback = Child(menu, "NetworkFallback");
            var dropdown = fallback.AddComponent<TMP_Dropdown>();
            var fallbackControl = fallback.AddComponent<NetworkFallbackDropdown>();
            Set(fallbackControl, "m_dropdown", dropdown);
            Set(fallbackControl, "m_infoText", Child(fallback, "Info").AddComponent<TextMeshProUGUI>());
            // The dropdown control starts with a zero-length array of connection protocol entries.
            Set(fallbackControl, "m_connectionInfos", new ConnectionProtocolInfo[0]);

            var state = Child(canvas, "PhotonConnectionState");
            // StateText is nested two levels down: PhotonConnectionState, then Layout, then
            // StateText.
            var stateText = Child(Child(state, "Layout"), "StateText");
            // The layout group goes on the "Layout" parent, not on the text itself, so it arranges
            // StateText as a child.
            stateText.transform.parent.gameObject.AddComponent<VerticalLayoutGroup>();
            var statePanel = state.AddComponent<PhotonConnectionStatePanel>();
            Set(statePanel, "m_panelTransform", state.transform);
            Set(statePanel, "m_text", stateText.AddComponent<TextMeshProUGUI>());
            Set(statePanel, "m_cancelButton", Child(state, "Cancel").AddComponent<Button>());
            // The CanvasGroup sits on the same root object that is passed as m_panelTransform.
            Set(statePanel, "m_canvasGroup", state.AddComponent<CanvasGroup>());

            // The connection handler is a child of the state panel, and its Connect and Disconnect
            // buttons are children of the handler.
            var connection = Child(state, "Connection").AddComponent<ConnectionPanelHandler>();
            Set(connection, "Connect", Child(connection.gameObject, "Connect").AddComponent<Button>());
            Set(connection, "Disconnect", Child(connection.gameObject, "Disconnect").AddComponent<Button>());

            BuildAnnotations(canvas);

            // A new root object, not parented to the canvas. The Recorder and PhotonVoiceNetwork
            // sit beside MicrophoneComponents on that same object.
            var voice = new GameObject("Voice");
            var microphone = voice.AddComponent<MicrophoneComponents>();
            Set(microphone, "recorder", voice.AddComponent<Recorder>());
            Set(microphone, "photonVoiceNetwork", voice.AddComponent<PhotonVoiceNetwork>());
        }

        // The sticky-note list with its add button, the list entry prefab (with its edit and delete buttons), the note's pin
        // prefab, and the modal dialog that asks for a name.
        private static void BuildAnnotations(GameObject canvas)
        {
            var entry = ItemToggleEntry("ItemToggleWithEditAndDelete");
            // AddPersistentListener stores the listener in the event's serialized data, so the
            // Edit and Delete wiring stays with the entry when it is kept as a prefab.
            UnityEventTools.AddPersistentListener(Child(entry, "Edit").AddComponent<Button>().onClick, entry.AddComponent<ItemEdit>().Edit);
            UnityEventTools.AddPersistentListener(Child(entry, "Delete").AddComponent<Button>().onClick, entry.AddComponent<ItemDelete>().DeleteClicked);
            Resources.Register("Prefabs/ItemToggleWithEditAndDelete", entry);
            var prefabs = Object.FindObjectOfType<LanraTixPrefabsConfiguration>();
            prefabs.ItemToggleWithEditAndDelete = entry;
            // The assignment inside the argument sets Pin first, then passes that same object to
            // MakeAsset. FixedScale is added afterwards.
            Resources.MakeAsset(prefabs.Pin = new GameObject("Pin"));
            prefabs.Pin.AddComponent<FixedScale>();

            var panel = Child(canvas, "Annotations").AddComponent<ARAnnotationsPanel>();
            panel.AddButton = Child(panel.gameObject, "AddAnnotation");
            panel.AddButton.AddComponent<Image>();
            panel.AddButton.AddComponent<Button>().onClick.AddListener(panel.ToggleMode);
            panel.ItemsViewContent = Child(panel.gameObject, "AnnotationList");
            panel.CloseButton = Child(panel.gameObject, "Close").AddComponent<Button>();

            var modal = Child(canvas, "ModalPanel").AddComponent<ModalPanel>();
            modal.ModalPanelObject = Child(modal.gameObject, "Dialog");
            modal.Question = Child(modal.ModalPanelObject, "Question").AddComponent<Text>();
            modal.Answer = Child(modal.ModalPanelObject, "Answer").AddComponent<InputField>();
            // The placeholder Text is a child of the Answer input field, not of the dialog.
            modal.Answer.placeholder = Child(modal.Answer.gameObject, "Placeholder").AddComponent<Text>();
            modal.IconImage = Child(modal.ModalPanelObject, "Icon").AddComponent<Image>();
            // Each pair maps a ModalPanel field name to the child name of its button. For example,
            // ("OkButton", "Ok") creates Dialog/Ok with a Button and assigns it to OkButton.
            foreach (var (field, name) in new[] { ("OkButton", "Ok"), ("CancelButton", "Cancel"), ("YesButton", "Yes"), ("NoButton", "No"), ("ApplyButton", "Apply") })
                Set(modal, field, Child(modal.ModalPanelObject, name).AddComponent<Button>());
            // Only the inner Dialog object is deactivated, so the ModalPanel component on its
            // parent stays active.
            modal.ModalPanelObject.SetActive(false);
        }

        // The networked user the room spawns for each player (PlayerService), the avatar generator and the avatar bodies.
        private static void PlayerPrefabs()
        {
            // The verbatim string keeps the backslash as a literal character in the registered
            // key.
            Resources.Register(@"Prefabs\AvatarGenerator", AvatarGeneratorPrefab());
            Resources.Register(AvatarGeneratorService.MaleAvatarLocation, AvatarPrefab("MaleAvatar"));
            Resources.Register(AvatarGeneratorService.FemaleAvatarLocation, AvatarPrefab("FemaleAvatar"));
            // The key for the user prefab is read from the AvatarSettings asset's
            // PhotonUserPrefabLocation. Changing that setting moves where the prefab is
            // registered.
            Resources.Register(Asset<Talneto.LanraTixPlatform.Platform.Unity.Settings.AvatarSettings>().PhotonUserPrefabLocation, PhotonUserPrefab());
        }

        // A list entry of one item: its visibility toggle, the button with the item's name and the selection indicator.
        private static GameObject ItemToggleEntry(string name)
        {
            // Created with a RectTransform so the entry lays out as a UI element inside list
            // content.
            var entry = new GameObject(name, typeof(RectTransform));
            entry.AddComponent<Toggle>();
            var item = entry.AddComponent<ItemToggle>();
            // TheButton is the child GameObject itself. Its Button and the "Label" Text are added
            // onto and under it.
            item.TheButton = Child(entry, "Button");
            item.TheButton.AddComponent<Button>();
            Child(item.TheButton, "Label").AddComponent<Text>();
            item.SelectionIndicator = Child(entry, "Selected");
            return entry;
        }

        // The room's spectator spots, their portals fading in while a user holds them.
        private static void BuildCollabRoom()
        {
            var spots = new GameObject("SpectatorSpots");
            // Eight spots evenly spaced on a circle of radius 2 around the parent, 45 degrees
            // apart. For example, i = 0 gives (2, 0, 0), i = 2 gives about (0, 0, 2), and i = 4
            // gives about (-2, 0, 0).
            for (var i = 0; i < 8; i++)
            {
                var point = Child(spots, "SpectatorSpot" + i).AddComponent<SpectatorModePoint>();
                point.transform.localPosition = new Vector3(2 * Mathf.Cos(i * Mathf.PI / 4), 0, 2 * Mathf.Sin(i * Mathf.PI / 4));
                // locationIndex runs from 0 to 7, matching each spot's place on the circle.
                Set(point, "locationIndex", i);
                // Each spot gets its own Material instance, so one spot's fading opacity does not
                // change the others.
                Set(point, "material", new Material(Shader.Find("Standard")));
                Set(point, "maxOpacity", 1f);
                Set(point, "showSpeed", 2f);
                Set(point, "hideSpeed", 2f);
            }
        }

        // A button with its toggle helper and the control that drives it.
        private static T Toggle<T>(GameObject parent, string name) where T : MonoBehaviour
        {
            var go = Child(parent, name);
            go.AddComponent<Button>();
            var helper = go.AddComponent<ToggleButtonHelper>();
            var control = go.AddComponent<T>();
            Set(control, "m_toggleButtonHelper", helper);
            return control;
        }

        /// <summary>
        /// Creates parent/name/Text and returns the TextMeshProUGUI on the innermost object.
        /// </summary>
        private static TMP_Text Row(GameObject parent, string name) => Child(Child(parent, name), "Text").AddComponent<TextMeshProUGUI>();

        private static GameObject ParticipantPrefab()
        {
            // RectTransform at creation, because the prefab is placed as a UI row in the session
            // panel's lists.
            var go = new GameObject("Participant", typeof(RectTransform));
            var participant = go.AddComponent<Participant>();
            Set(participant, "m_profileImage", Child(go, "Picture").AddComponent<Image>());
            Set(participant, "m_expandButton", Child(go, "Expand").AddComponent<Button>());
            foreach (var field in new[] { "m_name", "m_email", "m_deviceType", "m_company", "m_job", "m_license" })
                Set(participant, field, Row(go, field.Substring(2)));
            var lockToggle = Child(go, "Lock");
            lockToggle.AddComponent<Button>();
            // The lock row gets a Button and a ToggleButtonHelper but no control component, unlike
            // Toggle<T>.
            Set(participant, "m_lockParticipantToggle", lockToggle.AddComponent<ToggleButtonHelper>());
            Resources.Register("Prefabs/Participant", go);
            return go;
        }

        private static GameObject AvatarGeneratorPrefab()
        {
            var go = new GameObject("AvatarGenerator");
            // ZenAutoInjecter is Zenject's component that injects an object's components when the
            // object is instantiated outside a Zenject factory.
            go.AddComponent<ZenAutoInjecter>();
            var generator = go.AddComponent<AvatarGeneratorService>();
            // The SDK service lives on the same object as the generator, which holds it in a
            // field.
            generator.AvatarSDKService = go.AddComponent<AvatarSDKService>();
            generator.HeadMaterial = new Material(Shader.Find("Standard"));
            return go;
        }

        // An avatar body: its parts with their renderers, and the bones the skeleton classes look up by name.
        private static GameObject AvatarPrefab(string name)
        {
            var go = new GameObject(name);
            var refs = go.AddComponent<AvatarReferences>();
            // Part parents each piece under the body with worldPositionStays set to false. Each
            // piece gets its own SkinnedMeshRenderer and material.
            GameObject Part(string part) { var p = new GameObject(part); p.transform.SetParent(go.transform, false); p.AddComponent<SkinnedMeshRenderer>().material = new Material(Shader.Find("Standard")); return p; }
            refs.Body = Part("Body");
            refs.Hands = Part("Hands");
            refs.Neck = Part("Neck");
            refs.PlaceholderHead = Part("PlaceholderHead");
            Transform Bone(Transform parent, string bone) { var b = new GameObject(bone).transform; b.SetParent(parent, false); return b; }
            var pelvis = Bone(go.transform, "Pelvis");
            // The spine runs Pelvis, then Ribcage, Neck1, Neck2, Head, each bone the child of the
            // one before.
            Bone(Bone(Bone(Bone(pelvis, "Ribcage"), "Neck1"), "Neck2"), "Head");
            foreach (var (upper, fore, wrist) in new[] { ("LArmUpperarm", "LArmForearm", "LArmWrist"), ("RUpperarm", "RForearm", "RWrist") })
            {
                // Both arm chains hang directly from Pelvis, each three bones deep, ending in the
                // wrist that holds the fingers.
                var hand = Bone(Bone(Bone(pelvis, upper), fore), wrist);
                foreach (var finger in new[] { "Thumb", "Index", "Middle", "Ring", "Pinky" })
                    Bone(Bone(Bone(Bone(hand, finger + "0"), finger + "1"), finger + "2"), finger + "3");
            }
            return go;
        }

        private static GameObject PhotonUserPrefab()
        {
            var go = new GameObject("GeologyPhotonUser");
            go.AddComponent<ZenAutoInjecter>();
            // PhotonView is the PUN component that identifies a networked object, so the spawned
            // user can be synchronized.
            go.AddComponent<PhotonView>();
            go.AddComponent<AudioSource>();
            var user = go.AddComponent<PhotonUser>();
            // All visible parts sit under UserParent, with the avatar two levels down in
            // AvatarParent, then AvatarContainer.
            var userParent = Child(go, "UserParent");
            var avatarParent = Child(userParent, "AvatarParent");
            Set(user, "m_userParent", userParent.transform);
            Set(user, "m_avatarParent", avatarParent.transform);
            Set(user, "m_avatarContainer", Child(avatarParent, "AvatarContainer").transform);
            Set(user, "m_avatarGround", Child(userParent, "AvatarGround").transform);
            Set(user, "m_audioSource", go.GetComponent<AudioSource>());
            var nameTag = Child(userParent, "NameTag").AddComponent<NameTagControl>();
            Set(nameTag, "m_nameText", Child(nameTag.gameObject, "Name").AddComponent<TextMeshProUGUI>());
            Set(user, "m_nameTag", nameTag);
            var laser = Child(userParent, "Laser");
            var laserControl = laser.AddComponent<LaserControl>();
            var line = laser.AddComponent<LineRenderer>();
            // The line and its end marker each get a separate Material instance.
            line.sharedMaterial = new Material(Shader.Find("Standard"));
            var end = Child(laser, "End").AddComponent<MeshRenderer>();
            end.sharedMaterial = new Material(Shader.Find("Standard"));
            Set(laserControl, "m_lineRenderer", line);
            Set(laserControl, "m_laserEnd", end);
            Set(user, "m_laserControl", laserControl);
            var loading = Child(userParent, "Loading");
            Set(user, "m_loadingCircle", loading.AddComponent<Image>());
            // The Loading object carries both an Image and a CanvasGroup, stored in two different
            // fields of the user.
            Set(user, "m_loadingCircleNameTag", loading.AddComponent<CanvasGroup>());
            Set(user, "m_loadingCircleText", Child(loading, "Text").AddComponent<TextMeshProUGUI>());
            // The visibility control is given the PhotonUser component itself as m_avatarObject,
            // not a GameObject.
            Set(go.AddComponent<AvatarVisibilityControl>(), "m_avatarObject", user);
            return go;
        }
    }
}
