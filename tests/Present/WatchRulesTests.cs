/*
 * Exercises the stepping panels of the welcome tour demo and the failure path of a demo whose
 * presentation has no archive. The first test waits on IPresentationSetupService until the room
 * states are initialised, and waits out UserTimeout before each click that must count. The second
 * test builds its own DemoProjectData and registers it under Resources before opening it, so the
 * demo is found by its Id.
 */
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Geology.Demo;
using Talneto.LanraTix.Platform.HEAD.Systems.Presentation.Scripts;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service;
using UnityEngine;
using Xunit;

namespace Tests.Present
{
    public class WatchRulesTests
    {
        // Stepping rules: no step before the first, clicks dropped while a step change cools down, the overview jumps
        // to any step, and the last step offers Finish instead of Next.
        [Fact]
        public void SteppingBoundsTheCooldownTheOverviewAndTheLastStep()
        {
            using var app = new App();
            app.OpenDemo("0. Welcome Tour");
            var presentation = app.Get<IPresentationSetupService>();
            app.Until(() => presentation.IsRoomStatesInitialized);
            var chapter = Object.FindObjectOfType<ChapterStepPanel>();
            // UserTimeout must run down to near zero first. A click during the cooldown is dropped
            // and the index checks would then fail.
            app.Until(() => presentation.UserTimeout <= 0.01f);
            // One more frame lets the panel refresh its buttons before interactable is read.
            app.Frames(1);
            Assert.False(chapter.PreviousButton.interactable);
            // onClick.Invoke runs the handlers even on a non-interactable button, so this really
            // sends the click. The index must still stay at 0.
            chapter.PreviousButton.onClick.Invoke();
            Assert.Equal(0, presentation.SelectedStepIndex);

            // Leaving the chapter step swaps in a NormalStepPanel, which is why it is looked up
            // only after this click.
            chapter.NextButton.onClick.Invoke();
            var step = Object.FindObjectOfType<NormalStepPanel>();
            // This click comes straight after the first step change, inside the cooldown, so it is
            // dropped. The index is 1, not 2.
            step.NextButton.onClick.Invoke();
            Assert.Equal(1, presentation.SelectedStepIndex);

            app.Until(() => presentation.UserTimeout <= 0.01f);
            step.ExpandOverviewButton.onClick.Invoke();
            Assert.True(step.OverviewPanel.OverviewIsOpen);
            var widgets = step.OverviewPanel.StepsParent.GetComponentsInChildren<OverviewStepWidget>();
            // Each widget title joins a number and the step title: the chapter is 1 and its steps
            // are 1.1 and 1.2.
            Assert.Equal(new[] { "1 - The basin", "1.1 - Horizons", "1.2 - Faults" }, widgets.Select(w => w.StepTitle));
            // Jumping from the overview to the third widget selects index 2, the last of three
            // steps. That is why Finish shows and Next hides.
            widgets[2].StepButton.SelectButton.onClick.Invoke();
            Assert.Equal(2, presentation.SelectedStepIndex);
            Assert.True(step.FinishButton.gameObject.activeSelf);
            Assert.False(step.NextButton.gameObject.activeSelf);
        }

        // A demo whose presentation archive is missing imports no steps and its presentation never completes: the room is
        // no presentation and nobody spectates.
        [Fact]
        public void ADemoWithoutItsPresentationArchiveHasNoPresentation()
        {
            using var app = new App();
            var demo = ScriptableObject.CreateInstance<DemoProjectData>();
            demo.Id = "Quarry";
            // The single presentation targets OCULUS and has one step, but no archive exists for
            // its ID, so nothing can be imported.
            demo.Presentations = new List<DemoProjectPresentation> { new DemoProjectPresentation { TargetDevices = TargetDevices.OCULUS, ID = "missing",
                Steps = new List<DemoProjectPresentationStep> { new DemoProjectPresentationStep { Id = "a", Title = "A" } } } };
            Resources.Register("DemoProjectData/Quarry", demo);
            app.OpenDemo("Quarry");
            var presentation = app.Get<IPresentationSetupService>();
            // The second argument bounds the wait. False means the room states were never
            // initialised within it.
            Assert.False(app.Until(() => presentation.IsRoomStatesInitialized, 1));
            Assert.Empty(presentation.RoomStates);
            Assert.False(presentation.IsPresentationRoom);
            Assert.Equal(PresentationRole.NONE, presentation.SelectedPresentationRole);
            Assert.False(SettingsTests.Screen("PresentationCollection").activeSelf);
        }
    }
}
