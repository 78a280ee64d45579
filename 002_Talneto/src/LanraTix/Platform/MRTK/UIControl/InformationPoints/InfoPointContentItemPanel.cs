/*
 * Shows one attachment entry in an information point's content list: a clickable button with a
 * title and a thumbnail sized to its image's aspect ratio. Repository attachments take their
 * thumbnail from the project content service. Other image attachments take it from the active
 * cloud project. When no thumbnail can be had, an icon chosen from the content type is shown
 * instead. ContentType has to be set through Type before a non-repository thumbnail is requested,
 * and activeModel through AddMethod before the no-thumbnail state picks its icon. The loaded
 * texture is held in a field and destroyed with the component.
 */
using System;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Objects.Accessors;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.InformationPoints;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Projects;

namespace Talneto.LanraTix.Platform.MRTK.UIControl.InformationPoints
{
    /// <summary>
    /// Represents one attached content item in the information points panel.
    /// </summary>
    public class InfoPointContentItemPanel : MonoBehaviour
    {
        public Texture PDFIcon;
        public Texture VideoIcon;

        public TMP_Text text;

        public RawImage ThumbnailImage;
        public RawImage NoThumbnailImageSlot;
        public GameObject titleTextGO;
        public Button ContentButton;

        public AspectRatioFitter Fitter;

        /// <summary>
        /// Texture loaded for the thumbnail; this component owns it and destroys it in OnDestroy.
        /// </summary>
        private Texture2D m_texture2D;
        private string m_thumbnailPath;

        private IProjectContentService m_contentService;

        public event Action OnClicked;
        public AttachmentModel activeModel;
        public string ContentType { get; set; }
        public IHoloWindow HoloWindow { get; set; }

        private void Awake()
        {
            m_contentService = ServiceContainer.Instance.GetService<IProjectContentService>();
        }

        public void OnDestroy()
        {
            // Release the material texture.
            Destroy(m_texture2D);
        }

        public void Init()
        {
            // Init and AddMethod each add their own listener to the same button, so when both were
            // called one click raises OnClicked and also runs the attachment callback.
            ContentButton.onClick.AddListener(() =>
            {
                OnClicked?.Invoke();
            });
        }

        public void OnClickButton()
        {

        }

        public void AddMethod(Func<AttachmentModel, Task> getAttachment, AttachmentModel attachmentModel)
        {
            // Stored before the null check so SetNoThumbnailState can still read the content type
            // when no callback is given.
            activeModel = attachmentModel;
            if (getAttachment == null)
            {
                return;
            }

            // The listener captures the attachmentModel argument rather than reading activeModel,
            // so a later AddMethod call adds a second listener instead of redirecting the first.
            ContentButton.onClick.AddListener(async () =>
            {
                await getAttachment(attachmentModel);
            });
        }

        public void ChangeText(string newText)
        {
            text.text = newText;
        }

        public async void ChangeThumbnail(AttachmentModel attachmentModel)
        {
            // Repository models use the content service's stored thumbnail and are awaited; all
            // others go to the project-based loader, which is started without being awaited.
            if (m_contentService.IsRepositoryModel(attachmentModel))
            {
                await SetRepoThumbnail(attachmentModel);
            }
            else
                ChangeThumbnailAsync(attachmentModel);
        }

        /// <summary>
        /// Async way to load thumbnail for infopoints.
        /// </summary>
        /// <param name="attachmentModel"></param>
        private async void ChangeThumbnailAsync(AttachmentModel attachmentModel)
        {
            // ContentType comes from Type: "image/png" becomes "Image" and passes, while
            // "video/mp4" becomes "Video" and returns here without switching to the icon state.
            if (!ContentType.Equals("Image"))
            {
                // It is not an image, cannot make thumbnails out of it
                return;
            }

            //retrieve BZProject
            CloudProject proj = ServiceContainer.Instance.GetService<ILanraTixCloudService>().Projects.ActiveProject;

            // Get thumbnail
            try
            {
                var thumbnailPath = await proj.GetThumbnail(attachmentModel);
                m_thumbnailPath = thumbnailPath;
            }
            catch
            {
                // A failed fetch leaves m_thumbnailPath as it was and switches to the icon state
                // instead of loading a texture.
                Debug.LogWarning("Thumbnail not retrieved, available when refreshed.");
                SetNoThumbnailState();
                return;
            }

            // Load it
            m_texture2D = await TextureService.AsyncImageLoaderLoadPath(m_thumbnailPath);
            ThumbnailImage.texture = m_texture2D;
            AdaptThumbnailSize();
        }

        public async Task SetRepoThumbnail(AttachmentModel attachmentModel)
        {
            // Looked up by the attachment id; an attachment carrying no thumbnail goes to the icon
            // state.
            var contentAttachment = m_contentService.GetRepositoryAttachment(attachmentModel.Id);

            if (contentAttachment.Thumbnail == null)
            {
                SetNoThumbnailState();
                return;
            }

            var texture = await contentAttachment.Thumbnail.LoadImageAsync();
            m_texture2D = texture;
            ThumbnailImage.texture = m_texture2D;
            AdaptThumbnailSize();
        }

        private void SetNoThumbnailState()
        {
            titleTextGO.SetActive(true);
            // Lower-cased so "application/PDF" and "application/pdf" both pick the PDF icon; a
            // type matching neither keeps whatever texture the slot already had.
            String lowerContentType = activeModel.ContentType.ToLowerInvariant();

            NoThumbnailImageSlot.gameObject.SetActive(true);
            // Hides the thumbnail image so only the title and icon slot remain visible.
            ThumbnailImage.gameObject.SetActive(false);

            if (lowerContentType.Contains("pdf"))
            {
                NoThumbnailImageSlot.texture = PDFIcon;
            }
            else if (lowerContentType.Contains("video"))
            {
                NoThumbnailImageSlot.texture = VideoIcon;
            }
        }

        [ContextMenu("AdaptSize")]
        public void AdaptThumbnailSize()
        {
            var thumbnailTexture = ThumbnailImage.texture;
            // Both sides are cast to float so the ratio keeps its fraction: a 1920×1080 texture
            // gives 1.777…, where integer division would give 1. ThumbnailImage must already have
            // a texture.
            Fitter.aspectRatio = (float)thumbnailTexture.width / (float)thumbnailTexture.height;
        }

        public void Type(string contentType)
        {
            var splitted = contentType.Split('/');
            // Capitalises only the part before the first slash, e.g. "image/jpeg" becomes "Image";
            // an empty first part makes the character index throw.
            var capitalisedContentType = string.Format("{0}{1}", char.ToUpper(splitted[0][0]), splitted[0].Substring(1));
            // Every "application/..." type, including "application/pdf", is shown as "3D Object".
            if (capitalisedContentType.Equals("Application"))
                capitalisedContentType = "3D Object";
            ContentType = capitalisedContentType;
        }
    }
}
