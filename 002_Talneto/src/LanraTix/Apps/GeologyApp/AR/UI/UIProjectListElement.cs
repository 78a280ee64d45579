using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Apps.GeologyApp.AR.UI
{
    /// <summary>
    /// One project in the AR project list: its title, last-opened time, picture and open button.
    /// </summary>
    public class UIProjectListElement : MonoBehaviour
    {
        public TMP_Text txtProjectTitle;
        public TMP_Text txtProjectLastOpenTime;
        public Button btnOpenProject;

        [SerializeField] private Image m_projectImage;
        [SerializeField] private GameObject m_loadingIndicator;
        [SerializeField] private GameObject m_localIcon;

        public ProjectModel Model { get; set; }

        public void SetLoading(bool loading)
        {
            if (m_loadingIndicator != null) m_loadingIndicator.SetActive(loading);
        }

        /// <summary>Shows the project's picture; an icon (localIcon) keeps its aspect ratio.</summary>
        public void SetImage(Sprite image, bool localIcon)
        {
            if (m_projectImage == null) return;
            m_projectImage.sprite = image;
            m_projectImage.preserveAspect = localIcon;
        }

        /// <summary>Marks projects that are kept on the device.</summary>
        public void SetLocalIcon()
        {
            if (m_localIcon != null) m_localIcon.SetActive(Model?.ProjectType == ProjectType.LocalDemo);
        }
    }
}
