/*
 * Drives the AR cloud items panel from start to finish. A file is uploaded to a post of the opened
 * project through the cloud API. The panel is then opened from the control bar and refreshed.
 * Clicking the file's button must end with a window whose Id is the file's id.
 */
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Talneto.LanraTix.Geology.AR.Controls;
using Talneto.LanraTix.Platform.AR.UIControl.CloudItemPanel;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Windows;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.AR.ARApp;

namespace Tests.AR
{
    public class CloudItemsTests
    {
        // The cloud items panel's refresh lists the project's posted file as a button in its type's tab; a click on it opens
        // the file in a window.
        [Fact]
        public void RefreshListsTheProjectsFilesAndAClickOpensOne()
        {
            using var app = new ARApp();
            var project = app.OpenInViewer("Outcrop");
            var api = ServiceContainer.Instance.GetService<ILanraTixCloudService>().Api;
            // The upload runs in Task.Run and the test blocks on GetAwaiter().GetResult(), so the
            // fact stays synchronous while the awaits continue off the test thread; the result is
            // the project's only file.
            var file = Task.Run(async () =>
            {
                // A post is created first, and the form is then sent to that post's id. The form's
                // single part is named "files", has the file name scan.png and is labelled
                // image/png.
                var post = await api.Posts.PostByProjectId(project.Id, new CreatePostModel { Content = "Files" });
                var form = new MultipartFormDataContent();
                form.Add(new ByteArrayContent(System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAYAAAD0In+KAAAAEUlEQVR4nGP4z8DwHwSBJAMAPfQF+zr9uSgAAAAASUVORK5CYII="))
                    { Headers = { ContentType = new MediaTypeHeaderValue("image/png") } }, "files", "scan.png");
                (await api.Posts.PostById(project.Id, post.Id, form)).EnsureSuccessStatusCode();
                // Single fails if the project ends up with no file or more than one, so the
                // project must hold no other posted files.
                return (await api.Posts.GetFiles(project.Id)).Single();
            }).GetAwaiter().GetResult();
            PlaceOnFloor(new Vector3(0, -1, 1));
            var projects = ServiceContainer.Instance.GetService<IProjectService>();
            var bar = Find<ARControlPanel>();
            Until(() => projects.Loaded && bar.gameObject.activeSelf, "the project is loaded and the control bar shown");
            // The button is picked by the index of the ARCloudItemsPanel in Panels, so
            // PanelButtons and Panels must keep the same order.
            bar.PanelButtons[bar.Panels.FindIndex(p => p is ARCloudItemsPanel)].onClick.Invoke();
            var panel = Find<ARCloudItemsPanel>();

            panel.RefreshButton.onClick.Invoke();
            Until(() => panel.TabHelper.CorrespondingTabs.Any(t => t.GetComponentInChildren<CloudItemARButtonHelper>() != null), "the file's button");
            // There must be exactly one tab, named "Image" for the uploaded file's type. Its
            // button's label must be the uploaded file name.
            var tab = Assert.Single(panel.TabHelper.CorrespondingTabs);
            var button = tab.GetComponentInChildren<CloudItemARButtonHelper>();
            Assert.Equal(("Image", "scan.png"), (tab.name, button.Text.text));
            button.GetComponent<Button>().onClick.Invoke();
            var windows = ServiceContainer.Instance.GetService<IHoloWindowService>();
            // Matching on the file's Id shows that the click opened this file, not just any
            // window.
            Until(() => windows.Windows.Any(w => w.Id == file.Id), "the file's window");
        }
    }
}
