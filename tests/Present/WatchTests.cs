/*
 * Follows the welcome tour as a spectator and records the file name of every state the
 * serialization manager loads. It waits for the room states, then moves from the chapter step to
 * the first normal step and checks that step's text and voice. The NewStateLoaded handler is
 * attached before the demo opens, so the state loaded on opening is captured too.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Talneto.LanraTix.Platform.HEAD.Systems.Presentation.Scripts;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service;
using Talneto.LanraTix.Platform.Unity.Serialization;
using UnityEngine;
using Xunit;

namespace Tests.Present
{
    public class WatchTests
    {
        [Fact]
        public void WatchingTheDemosPresentationStepsThroughItsRoomStatesAndPlaysEachStepsVoice()
        {
            using var app = new App();
            var loaded = new List<string>();
            app.Get<ISerializationManager>().NewStateLoaded += (path, _) => loaded.Add(Path.GetFileName(path));
            app.OpenDemo("0. Welcome Tour");
            var presentation = app.Get<IPresentationSetupService>();
            var audio = app.Get<IPresentationAudioService>();
            app.Until(() => presentation.IsRoomStatesInitialized);

            Assert.Equal(new[] { "The basin", "Horizons", "Faults" }, presentation.RoomStates.Select(s => s.StepTitle));
            // The demo opens with this user as a spectator, and the spectator panel is shown.
            Assert.Equal(PresentationRole.SPECTATOR, presentation.SelectedPresentationRole);
            Assert.True(SettingsTests.Screen("SpectatorPanel").activeInHierarchy);
            var chapter = Object.FindObjectOfType<ChapterStepPanel>();
            Assert.True(chapter.isActiveAndEnabled && chapter.ImageArea.gameObject.activeSelf);
            Assert.Equal("1 - The basin", chapter.TitleText.text);

            // Next counts only after UserTimeout has run down; an earlier click would be dropped.
            app.Until(() => presentation.UserTimeout <= 0.01f);
            chapter.NextButton.onClick.Invoke();
            // The step's voice starts some frames after the step change, so the test waits for
            // playback before reading the panel.
            app.Until(() => audio.IsPlaying);
            var step = Object.FindObjectOfType<NormalStepPanel>();
            Assert.Equal(1, presentation.SelectedStepIndex);
            // Exactly two loads so far: the chapter's basin state on opening and the horizons
            // state of step 1.
            Assert.Equal(new[] { "basin", "horizons" }, loaded);
            Assert.Equal("The layers stacked in the basin.", step.StoryText.text);
            Assert.True(audio.IsPlaying);
            // The clip length is compared with 2 seconds to 2 decimal places.
            Assert.Equal(2f, audio.StepAudioSource.clip.length, 2);
        }
    }
}
