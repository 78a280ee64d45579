/*
 * Runs three developer rules in order on one signed-in app: the settings console's character cap,
 * the crash-report user metadata after sign-out, and the project cache button while no project is
 * open. The settings screens are reached through SettingsTests.Open and SettingsTests.Screen. The
 * files the cache step checks live under Application.persistentDataPath. The console must be open
 * and logging switched on before the errors are written, or nothing reaches its text.
 */
using System.Linq;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTixPlatform.Systems.MenuPanels.SettingsPanel.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.CrashReportHandler;
using UnityEngine.UI;
using Xunit;

namespace Tests.Present
{
    public class DevRulesTests
    {
        // The console keeps only its last 700 characters; signing out clears the user from crash reports; without an
        // open project the project's cache button deletes nothing, and closing a project disables it.
        [Fact]
        public void TheConsolesLimitSignOutInCrashReportsAndClearingWithoutAProject()
        {
            using var app = new App();
            SettingsTests.Open(app, "OpenSettings", "SettingsPanel");
            SettingsTests.Screen("OpenConsole").GetComponent<Button>().onClick.Invoke();
            // One frame passes after the console's opener is clicked, so its screen is in place
            // before logging starts.
            app.Frames(1);
            // Each line such as "layer 00 missing from the model" is 31 characters. Thirty of them
            // come to 930 before any separators, which is past 700, so the oldest lines, layer 00
            // among them, must be cut.
            app.Get<DebugSettings>().EnableDebugToolsLogging = true;
            for (var i = 0; i < 30; i++) DebugTools.LogError($"layer {i:00} missing from the model");
            var text = SettingsTests.Screen("Text").GetComponent<TMP_Text>().text;
            Assert.Equal(700, text.Length);
            Assert.EndsWith("layer 29 missing from the model", text);
            Assert.DoesNotContain("layer 00", text);

            Assert.NotEqual("NONE", CrashReportHandler.GetUserMetadata("CurrentUser Id"));
            app.Get<ISignInService>().SignOut();
            Assert.Equal("NONE", CrashReportHandler.GetUserMetadata("CurrentUser Id"));

            // The folder is created before the click, so the assertion that follows shows the
            // button removed nothing while no project is open.
            var folder = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Application.persistentDataPath, "projects", "kept")).FullName;
            var clear = Object.FindObjectsOfType<ClearCacheButton>().First(b => b.name == "ClearProjectCache").GetComponent<Button>();
            clear.onClick.Invoke();
            Assert.True(System.IO.Directory.Exists(folder));
            // A project-close event is raised directly through the events service. After it, the
            // cache button is expected to be non-interactable.
            app.Get<Talneto.LanraTix.Platform.Unity.Services.IProjectLoadAndCloseEventsService>().InvokeProjectClose();
            Assert.False(clear.interactable);
        }
    }
}
