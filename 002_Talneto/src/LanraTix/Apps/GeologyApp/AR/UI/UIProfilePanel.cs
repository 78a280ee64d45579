/*
 * Shows the signed-in account's name, email, license and profile picture, with buttons to sign
 * out, edit the profile and close. Awake relies on Construct having already supplied the sign-in
 * service. Each enable in play mode refreshes the details: with no current account a demo profile
 * appears. Otherwise the license is fetched, and the picture is loaded from the file path the
 * account service reports and becomes a texture, then a sprite. The texture and sprite are cached
 * between refreshes, returned to GetProfilePictureSprite callers, and destroyed on sign-out and on
 * destroy.
 */
using Talneto.LanraTix.Apps.GeologyApp.AR.Scripts;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Accounts;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using DG.Tweening;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using Zenject;

namespace Talneto.LanraTix.Apps.GeologyApp.AR.UI
{
    public class UIProfilePanel : MultilayoutController
    {
        public MultilayoutTextMeshPro Name;
        public MultilayoutTextMeshPro Email;
        public MultilayoutTextMeshPro _ErrorLabel;
        public MultilayoutTextMeshPro Licenses;
        public MultilayoutImage ProfilePicture;
        public MultilayoutButton BtnSignOut;
        public MultilayoutButton BtnClose;
        public MultilayoutButton BtnUpdate;
        public MultilayoutImage LoadingImage;


        public RectTransform portraitTransform;
        public RectTransform startCopyTransform;
        public PlayableDirector director;
        public PlayableAsset InAnimation;
        public PlayableAsset OutAnimation;
        public Ease moveEase = Ease.OutCubic;
        public float moveTime = 0.6f;

        public Sprite DemoImage;
        [HideInInspector] public Sprite DefaultProfileImage;

        private Tweener MoveTween;
        /// <summary>
        /// The cached texture and sprite for the shown account. A non-null sprite makes later
        /// picture requests skip loading.
        /// </summary>
        private Texture2D activeProfilePicture;
        private Sprite spriteProfilePic;
        /// <summary>
        /// The email of the account whose details are shown; "Demo" marks the demo profile. A match
        /// on refresh skips fetching the license again.
        /// </summary>
        private string activeAccountEmail;
        private Platform.Unity.Settings.IDisplayStringSettings m_displayStringSettings;
        private ILanraTixCloudService m_cloudService;
        private ISignInService m_signingService;
        private IGeologyMenuNavigation m_geologyMenuNavigation;

        [Inject]
        private void Construct(
            Platform.Core.Cloud.ILanraTixCloudService lanraTixCloudService,
            Platform.Unity.Settings.IDisplayStringSettings displayStringSettings,
            ISignInService signInService,
            IGeologyMenuNavigation geologyMenuNavigation)
        {
            m_cloudService = lanraTixCloudService;
            m_displayStringSettings = displayStringSettings;
            m_signingService = signInService;
            m_geologyMenuNavigation = geologyMenuNavigation;
        }

        protected override void Awake()
        {
            base.Awake();

            // After Awake has run, a sign-out frees the cached pictures even while the panel is
            // inactive.
            m_signingService.OnSignedOut += ClearProfilePictures;
        }

        private void Start()
        {
            if (!Application.isPlaying) return;
            // The buttons are connected once, in play mode only. The tasks from Close and SignOut
            // are not awaited.
            BtnClose.AddListenerToClick(() => Close());
            BtnSignOut.AddListenerToClick(() => SignOut());
            BtnUpdate.AddListenerToClick(() => UpdateProfile());
        }

        private void OnEnable()
        {
            if (!Application.isPlaying) return;
            // Refreshes every time the panel is shown, because Close deactivates it.
            UpdateAccountDetails();
        }

        private void UpdateAccountDetails()
        {
            var accountService = m_cloudService.Account;
            UpdateProfileDetails(accountService);
        }

        private void UpdateProfile()
        {
            // Opens the connected server's URL with /profile appended, using Application.OpenURL.
            Application.OpenURL(m_cloudService.ConnectedServer.Url + "/profile");
        }

        private async void UpdateProfileDetails(ICloudAccountService accountService)
        {
            if (accountService.Current == null)
            {
                SetProfileDemoUser();
                return;
            }

            // In the signed-in state, the sign-out button shows the SignOut text and the profile
            // button is visible. SetProfileDemoUser reverses both.
            BtnSignOut.SetOnBoth((x) => x.GetComponentInChildren<TextMeshProUGUI>().text = m_displayStringSettings.DisplayNames.SignOut);
            BtnUpdate.SetOnBoth((x) => x.gameObject.SetActive(true));

            try
            {
                // For the same account as last time, only the picture is ensured, without awaiting
                // it, and the license is not fetched again.
                if (accountService.Current.Email == activeAccountEmail)
                {
                    _ = EnsurePictureSet();
                    return;
                }

                var license = await m_cloudService.Account.GetLicense();
                // An expired license gives "License: <Original> <expired text>". A valid one
                // leaves a trailing space.
                var variant = license.IsExpired ? m_displayStringSettings.DisplayNames.IsLicenseExpiredText : "";
                // The email is stored only after the license call succeeds, so a failed fetch is
                // tried again on the next enable.
                activeAccountEmail = accountService.Current.Email;
                Name.text = accountService.Current.Name;
                Email.text = accountService.Current.Email;
                Licenses.text = $"License: {license.Original} {variant}";
                await EnsurePictureSet();
            } catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
                EndImageLoading();
                return;
            }
        }

        private void SetProfileDemoUser()
        {
            BtnSignOut.SetOnBoth((x) => x.GetComponentInChildren<TextMeshProUGUI>().text = m_displayStringSettings.DisplayNames.LoginOrRegister);
            BtnUpdate.SetOnBoth((x) => x.gameObject.SetActive(false));

            activeAccountEmail = "Demo";
            Name.text = "Demo user";
            Email.text = " - ";
            Licenses.text = "Licenses: Demo";
            // Only the images change; the cached texture and sprite are left as they are.
            ProfilePicture.SetOnBoth((x) => x.sprite = DemoImage);
        }

        private async Task EnsurePictureSet()
        {
            //Already have the picture
            if (spriteProfilePic != null)
            {
                ProfilePicture.SetOnBoth((x) => x.sprite = spriteProfilePic);
                return;
            }

            await FetchProfilePicture();
        }


        private async Task FetchProfilePicture()
        {
            // With no cached texture, the indicator is shown and the picture is loaded. The sprite
            // returned is discarded, because the load stores the texture and sprite in the fields
            // read below.
            if (activeProfilePicture == null)
            {
                ShowImageLoading();
                //Changed account, get profile picture from server
                await GetProfilePictureSprite();
            }
            else
            {
                ProfilePicture.SetOnBoth((x) => x.sprite = spriteProfilePic);
                EndImageLoading();
                return;
            }

            //Or its on the local, fade it in
            if (activeProfilePicture != null)
            {
                // When a texture was loaded, the 800 ms wait lets the 0.3 s fade-out finish before
                // the sprite swaps and fades back in. When none was loaded, the current image
                // stays.
                ProfilePicture.SetOnBoth((x) => DOTweenModuleUI.DOFade(x, 0, 0.3f));
                await Task.Delay(800);
                ProfilePicture.SetOnBoth((x) => x.sprite = spriteProfilePic);
                await Task.Delay(100);
                ProfilePicture.SetOnBoth((x) => DOTweenModuleUI.DOFade(x, 1, 0.3f));
            }
            EndImageLoading();
        }

        /// <summary>
        /// Builds a sprite that covers the whole cached texture, with a bottom-left pivot and 100
        /// pixels per unit. The sprite is stored in spriteProfilePic as well as returned.
        /// </summary>
        private Sprite CreateProfileSprite(Texture2D image)
        {
            // Create sprite from the texture object.
            spriteProfilePic = Sprite.Create(activeProfilePicture, new Rect(0, 0, activeProfilePicture.width, activeProfilePicture.height), new Vector2(0.0f, 0.0f), 100.0f);
            spriteProfilePic.name = activeProfilePicture.name + "_Sprite";

            return spriteProfilePic;
        }

        private void ShowImageLoading()
        {
            LoadingImage.SetOnBoth((x) => x.gameObject.SetActive(true));
            // Moves the indicator up 20 units over one second and back again, looping without end
            // until EndImageLoading kills the tween.
            LoadingImage.SetOnBoth((x) => x.transform.DOBlendableMoveBy(new Vector3(0, 20, 0), 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear));
        }

        private void EndImageLoading()
        {
            LoadingImage.SetOnBoth((x) => x.gameObject.SetActive(false));
            // DOKill on the transform stops the endless yo-yo tween started by ShowImageLoading.
            LoadingImage.SetOnBoth((x) => x.transform.DOKill());
        }

        public async Task<Sprite> GetProfilePictureSprite()
        {
            // The cached sprite is returned as it is, so callers such as the menu controller share
            // the same object.
            if (spriteProfilePic != null)
                return spriteProfilePic;
            //Or else we can just reload the profile picture
            return await GetProfilePicture(m_cloudService.Account);
        }

        private async Task<Sprite> GetProfilePicture(ICloudAccountService accountService)
        {
            if (accountService == null)
                return null;

            // Frees the previous texture and sprite before loading the replacement.
            ClearProfilePictures();
            ProfileData pictureFileData = await accountService.GetProfilePicture();

            // A missing file name or file gives no texture, and the caller gets
            // DefaultProfileImage instead of a new sprite.
            Texture2D fileTexture = await LoadImage(pictureFileData?.FileName);
            activeProfilePicture = fileTexture;

            if (activeProfilePicture)
                return CreateProfileSprite(activeProfilePicture);
            else
                return DefaultProfileImage;
        }

        private async Task<Texture2D> LoadImage(string filePath)
        {
            // A null or empty path returns no texture and logs nothing. A path to a file that does
            // not exist is logged.
            if (string.IsNullOrEmpty(filePath)) return null;
            if (File.Exists(filePath))
            {
                var texture = await TextureService.LoadTextureAsync(filePath);
                // The name uses the text after the last backslash: a path ending in \pic.png gives
                // profile_pic.png, while a path with only forward slashes keeps the whole path.
                texture.name = "profile_" + filePath.Split('\\').LastOrDefault();
                // Apply(false, true) uploads the texture without mipmaps and marks it no longer
                // readable, which drops its CPU-side copy.
                texture.Apply(false, true);
                return texture;
            }
            Debug.LogError(" No Image on path: " + filePath);
            return null;
        }


        public async void SignOut()
        {
            // Stored logins are removed only while connected to the cloud service.
            if (m_cloudService.Connected) 
               m_cloudService.RemoveLastLogins();
            
            m_signingService.SignOut();
            // Navigation switches to sign-in before the close animation starts.
            m_geologyMenuNavigation.SetNavigationState(MenuNavigationStateEnum.SignIn);
            await Close();
        }

        public async Task Close()
        {
            if (MoveTween != null)
                MoveTween.Kill();

            director.Play(OutAnimation);
            // The object stays active for 600 ms while the out timeline plays, then it is hidden.
            await Task.Delay(600);
            gameObject.SetActive(false);
        }

        public async Task Open()
        {
            if (MoveTween != null)
                MoveTween.Kill();

            director.Play(InAnimation);
            // Open starts the in timeline and activates the object at once; the returned task
            // finishes 600 ms later.
            gameObject.SetActive(true);

            await Task.Delay(600);
        }

        private void ClearProfilePictures()
        {
            // Both are created at runtime, so they are destroyed explicitly. The fields then hold
            // destroyed objects, which Unity's null checks treat as null, so the next request
            // loads again.
            if (activeProfilePicture != null) Destroy(activeProfilePicture);
            if (spriteProfilePic != null) Destroy(spriteProfilePic);
        }

        protected override void OnDestroy()
        {
            // Unsubscribes before the base teardown, then frees the cached picture assets.
            m_signingService.OnSignedOut -= ClearProfilePictures;
            base.OnDestroy();

            ClearProfilePictures();
        }
    }
}
