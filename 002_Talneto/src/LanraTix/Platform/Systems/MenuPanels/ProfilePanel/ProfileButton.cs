/*
 * Shows the signed-in user on a button in one of three looks: an empty profile, name initials, or
 * a profile picture. On Start it checks the cloud connection and account, then tries to load the
 * profile picture from a local file. When no picture is found, it falls back to initials built
 * from the account name. The ButtonState setter is the one switch that activates the matching
 * child object and deactivates the other two.
 */
using System.IO;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Accounts;
using Talneto.LanraTix.Platform.Unity.Services;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Talneto.LanraTix.Platform.Systems.MenuPanels.ProfilePanel
{
    public class ProfileButton : MonoBehaviour
    {
        public enum ProfileButtonState
        {
            EmptyProfile,
            NameInitials,
            ProfilePicture
        }

        /// <summary>
        /// Serialized so the look can be chosen in the inspector; OnValidate pushes it through the
        /// setter.
        /// </summary>
        [SerializeField] private ProfileButtonState m_buttonState;
        
        [Space, SerializeField] private Image m_profileImage;
        [SerializeField] private TMPro.TMP_Text m_nameInitialsText;
        
        [Space, SerializeField] private GameObject m_emptyProfileObject;
        [SerializeField] private GameObject m_nameInitialsObject;
        [SerializeField] private GameObject m_profilePictureObject;

        [Header("Testing"), SerializeField] private string testName;
        
        private ILanraTixCloudService m_cloudService;

        public ProfileButtonState ButtonState
        {
            get => m_buttonState;
            set
            {
                m_buttonState = value;
                m_emptyProfileObject.SetActive(m_buttonState == ProfileButtonState.EmptyProfile);
                m_nameInitialsObject.SetActive(m_buttonState == ProfileButtonState.NameInitials);
                m_profilePictureObject.SetActive(m_buttonState == ProfileButtonState.ProfilePicture);
            }
        }

        [Inject]
        public void Construct(ILanraTixCloudService cloudService)
        {
            m_cloudService = cloudService;
        }

        private void OnValidate()
        {
            // Runs in the editor when inspector values change, so the three child objects match
            // the chosen state without entering play mode.
            ButtonState = m_buttonState;
        }

        private void Start()
        {
            LoadProfile();
        }

        private async void LoadProfile()
        {
            ICloudAccountService account = m_cloudService.Account;

            // Without a connection or an account, the button shows the empty profile and no
            // picture is fetched.
            if (m_cloudService.Connected && account != null)
            {
                Texture2D profilePicture = await GetProfilePic();
                if (profilePicture == null)
                {
                    ButtonState = ProfileButtonState.NameInitials;
                    // A missing Current or name yields an empty string, so the initials text is
                    // blank.
                    m_nameInitialsText.text = GetInitials(account.Current?.Name);
                }
                else
                {
                    ButtonState = ProfileButtonState.ProfilePicture;
                    m_profileImage.SetImage(profilePicture);
                }
            }
            else
            {
                ButtonState = ProfileButtonState.EmptyProfile;
            }
        }

        private async Task<Texture2D> GetProfilePic()
        {
            ProfileData profileData = await m_cloudService.Account.GetProfilePicture();
            // Returns null when no profile data comes back or its file is not on disk, which
            // LoadProfile treats as a cue to show initials.
            if (profileData != null && File.Exists(profileData.FileName))
            {
                Texture2D profileTexture = await TextureService.LoadTextureAsync(profileData.FileName);
                // Uploads the texture without mipmaps and drops the CPU-side copy, so its pixels
                // can no longer be read from script afterwards.
                profileTexture.Apply(false, true);
                return profileTexture;
            }
            return null;
        }

        [Button]
        public void TestInitials()
        {
            // Lets the initials logic be tried from the inspector with testName, without a cloud
            // account.
            m_nameInitialsText.text = GetInitials(testName);
        }

        private string GetInitials(string fullName)
        {
            if (string.IsNullOrEmpty(fullName)) return string.Empty;
            
            // Runs of spaces are ignored, so "first  middle last" gives three entries.
            string[] fullNameArray = fullName.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
            string firstName = fullNameArray[0];
            if (fullNameArray.Length == 1)
            {
                // A single word gives one letter; for example, "first" becomes "F".
                return firstName[0].ToString().ToUpper();
            }
            else
            {
                // Middle names are skipped: "first middle last" takes the first letters of "first"
                // and "last" and returns "FL".
                string surname = fullNameArray[fullNameArray.Length - 1];
                return new string(new char[]
                {
                    firstName[0],
                    surname[0]
                }).ToUpper();
            }
        }
    }
}
