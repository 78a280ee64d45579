/*
 * Drives the assistant panel in a ToolScene against a local AIHost. Requests reach that host
 * through the TALNETO_HOST_MAP environment variable, which maps the AI service's host name to the
 * local URL. WithAIService starts the host and sets the map, runs the test, and then always clears
 * the map and stops the host. OpenAssistant clicks the hand menu's assistant button and waits
 * until the requested component is active. One test asks through dictation and the voice toggle;
 * the other calls AIConnection.GetResponse directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AIServer;
using Meta.WitAi.Dictation;
using Talneto.LanraTix.Platform.Systems.MenuPanels;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts;
using Talneto.LanraTixPlatform.Systems.AIIntegration;
using Talneto.LanraTixPlatform.Systems.InputSystem;
using Talneto.LanraTixPlatform.Systems.InputSystem.SpeechToText;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Tools
{
    public class AIAssistantTests
    {
        /// <summary>
        /// Reads a private instance field by reflection. A wrong name makes GetField return null
        /// and the call throw; a wrong T throws on the cast.
        /// </summary>
        static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);

        // The AI service stand-in, reached through the host map, while the test runs.
        static void WithAIService(Action<AIHost> test)
        {
            var ai = new AIHost();
            var url = Tests.WindowInput.StreamTests.FreeUrl();
            // The host is started and awaited before the map points at it.
            System.Threading.Tasks.Task.Run(() => ai.StartAsync(url)).GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("TALNETO_HOST_MAP", "api.openai.com=" + url);
            try { test(ai); }
            finally
            {
                // The map is cleared in the finally block, so later tests are not routed here even
                // after a failed assertion.
                Environment.SetEnvironmentVariable("TALNETO_HOST_MAP", null);
                System.Threading.Tasks.Task.Run(() => ai.StopAsync()).GetAwaiter().GetResult();
            }
        }

        // The hand menu's assistant button opens the assistant's menu panel; its part T, awake.
        static T OpenAssistant<T>() where T : MonoBehaviour
        {
            // FindObjectsOfType(true) also finds inactive buttons. Single throws unless exactly
            // one button is typed AIAssistant.
            var button = UnityEngine.Object.FindObjectsOfType<MenuPanelButton>(true).Single(b => Field<MenuPanelType>(b, "m_menuPanelType") == MenuPanelType.AIAssistant);
            button.GetComponentInChildren<ToggleButtonHelper>(true).GetComponent<Button>().onClick.Invoke();
            var part = ToolScene.Find<T>();
            // The menu opens over later frames, so the test waits until the part is active and
            // enabled.
            Assert.True(ToolScene.Until(() => part.isActiveAndEnabled));
            return part;
        }

        [Fact]
        public void TwoSpokenQuestionsGetWrittenAndSpokenAnswersFromTheAIService() => WithAIService(ai =>
        {
            using var scene = new ToolScene();
            var panel = OpenAssistant<AIAssistantPanel>();
            var record = Field<ToggleButtonHelper>(panel, "m_recordButton").GetComponent<Button>();
            var chat = Field<Transform>(panel, "m_textBoxParent");
            var dictation = ToolScene.Find<DictationService>();
            var spoken = new List<string>();
            // Collects every text the panel asks to speak; the list is compared once both
            // questions are done.
            scene.Resolve<IInputService>().TextToSpeechRequested += spoken.Add;
            // Voice output is switched on once, before the loop, so both answers are spoken.
            Field<ToggleButtonHelper>(panel, "m_useVoiceToggle").GetComponent<Button>().onClick.Invoke();

            foreach (var question in new[] { "How deep is the reservoir?", "Which well is deepest?" })
            {
                // The first click starts dictation. The full-transcription event then supplies the
                // question, and the second click stops dictation and sends it.
                record.onClick.Invoke();
                Assert.True(dictation.Active);
                dictation.DictationEvents.OnFullTranscription.Invoke(question);
                record.onClick.Invoke();
                Assert.False(dictation.Active);
                // The newest child in the chat is the answer box, and the one before it holds the
                // question (checked next).
                var answer = chat.GetChild(chat.childCount - 1).GetComponent<TextBox>();
                // AIHost.Answer gives a fixed answer for each question, so the test can wait for
                // that exact text.
                Assert.True(ToolScene.Until(() => answer.ContentText == AIHost.Answer(question)));
                Assert.Equal(question, chat.GetChild(chat.childCount - 2).GetComponent<TextBox>().ContentText);
                Assert.Equal("General Assistant:", answer.transform.Find("Source").GetComponent<TMP_Text>().text);
            }
            // Exactly two answers are spoken, in the order the questions were asked.
            Assert.Equal(new[] { AIHost.Answer("How deep is the reservoir?"), AIHost.Answer("Which well is deepest?") }, spoken);
        });

        [Fact]
        public void TwoQuestionsToAProjectsAssistantAreAnsweredInOneThreadAndAnUnansweredQuestionGetsAnError() => WithAIService(ai =>
        {
            using var scene = new ToolScene();
            var connection = OpenAssistant<AIConnection>();
            foreach (var question in new[] { "How deep is the reservoir?", "Which well is deepest?" })
                Assert.Equal(AIHost.Answer(question), ToolScene.Await(connection.GetResponse(question, AssistantType.LanraTix, "asst_1")).Message);

            // With the service out of reach, a question gets an error answer.
            Environment.SetEnvironmentVariable("TALNETO_HOST_MAP", "api.openai.com=" + Tests.WindowInput.StreamTests.FreeUrl());
            // A General question with an empty assistant id against a URL where nothing listens
            // returns an Error response rather than throwing.
            Assert.Equal(ResponseType.Error, ToolScene.Await(connection.GetResponse("Anyone there?", AssistantType.General, "")).ResponseType);
        });
    }
}
