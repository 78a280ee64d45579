/*
 * Keeps the profile image on the menu's top bars and on the profile panel in step with the sign-in
 * state. Awake gets the sign-in service, caches the top bars and subscribes to sign-in and
 * sign-out, and OnDestroy unsubscribes. A sign-in loads the panel's picture, and a sign-out
 * restores DefaultProfileImage.
 */
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Apps.GeologyApp.AR.UI
{
    public class ARUIMenuController : MonoBehaviour
    {
        public UIProfilePanel ProfilePanel;
        public Sprite DefaultProfileImage;

        private ISignInService m_signInService;
        private UIMenuTopBar[] m_menuTopBars;

        private void Awake()
        {
            m_signInService = Platform.Core.Services.ServiceContainer.Instance.GetService<ISignInService>();
            // Passing true includes inactive top bars, so bars that are hidden now still get the
            // image.
            m_menuTopBars = GetComponentsInChildren<UIMenuTopBar>(true);
            m_signInService.OnSignedIn += OnSignedIn;
            m_signInService.OnSignedOut += OnSignedOut;
        }

        private void OnDestroy()
        {
            m_signInService.OnSignedIn -= OnSignedIn;
            m_signInService.OnSignedOut -= OnSignedOut;
        }

        private void Start()
        {
            ProfilePanel.DefaultProfileImage = DefaultProfileImage;
            if (m_signInService.IsSignedIn)
            {
                // This covers a user who signed in before Awake subscribed. It runs after the
                // panel was given its fallback image on the line above.
                OnSignedIn();
            }
        }


        private async void OnSignedIn()
        {
            // The panel returns its cached sprite or loads a new one. Because this method is async
            // void, no caller sees a failure.
            SetProfilePicture(await ProfilePanel.GetProfilePictureSprite());
        }

        private void OnSignedOut()
        {
            SetProfilePicture(DefaultProfileImage);
        }


        private void SetProfilePicture(Sprite img)
        {
            foreach (var topBar in m_menuTopBars)
            {
                // A top bar destroyed after Awake leaves an entry that Unity compares equal to
                // null, so it is skipped.
                if (topBar == null) continue;
                topBar.SetProfileImage(img);
            }
            ProfilePanel.ProfilePicture.SetOnBoth((x) => x.sprite = img);
        }
    }
}
