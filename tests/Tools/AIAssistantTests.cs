using System;
using System.Collections.Generic;
using AIServer;
using Meta.WitAi.Dictation;
using Meta.WitAi.TTS.Utilities;
using Photon.Voice.PUN;
using Photon.Voice.Unity;
using Talneto.LanraTix.Platform.Unity.Microphone;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixPlatform.Systems.AIIntegration;
using Talneto.LanraTixPlatform.Systems.InputSystem;
using Talneto.LanraTixPlatform.Systems.InputSystem.SpeechToText;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static global::Player.Scenes;

namespace Tests.Tools
{
    public class AIAssistantTests
    {
        static T Part<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.AddComponent<T>();
        }

        [Fact]
        public void ASpokenQuestionGetsAWrittenAndSpokenAnswerFromTheAIService()
        {
            var ai = new AIHost();
            var url = Tests.WindowInput.StreamTests.FreeUrl();
            System.Threading.Tasks.Task.Run(() => ai.StartAsync(url)).GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("TALNETO_HOST_MAP", "api.openai.com=" + url);
            try
            {
                using var scene = new ToolScene();
                scene.Make("Microphone", go =>
                {
                    var microphone = go.AddComponent<MicrophoneComponents>();
                    Set(microphone, "recorder", go.AddComponent<Recorder>());
                    Set(microphone, "photonVoiceNetwork", go.AddComponent<PhotonVoiceNetwork>());
                });
                DictationService dictation = null;
                scene.Make("Voice", go =>
                {
                    Set(go.AddComponent<SpeechToTextVoiceSDK>(), "m_dictationService", dictation = go.AddComponent<DictationService>());
                    Set(go.AddComponent<TextToSpeechVoiceSDK>(), "m_ttsSpeaker", go.AddComponent<TTSSpeaker>());
                });
                Transform chat = null;
                Button record = null, voice = null;
                scene.Make("AIAssistant", go =>
                {
                    var box = Part<TextBox>(go, "TextBox");
                    Set(box, "m_sourceText", Part<TextMeshProUGUI>(box.gameObject, "Source"));
                    Set(box, "m_content", Part<TextMeshProUGUI>(box.gameObject, "Content"));
                    Set(box, "m_loader", new GameObject("Loader"));
                    chat = new GameObject("Chat").transform;
                    record = Part<Button>(go, "Record");
                    voice = Part<Button>(go, "Voice");
                    var panel = go.AddComponent<AIAssistantPanel>();
                    Set(panel, "m_recordButton", record.gameObject.AddComponent<ToggleButtonHelper>());
                    Set(panel, "m_useVoiceToggle", voice.gameObject.AddComponent<ToggleButtonHelper>());
                    Set(panel, "m_cancelButton", Part<Button>(go, "Cancel"));
                    Set(panel, "m_aiTypeDropdown", Part<TMP_Dropdown>(go, "Type"));
                    Set(panel, "m_textBox", box);
                    Set(panel, "m_textBoxParent", chat);
                    Set(panel, "m_aiConnection", go.AddComponent<AIConnection>());
                });
                var spoken = new List<string>();
                scene.Resolve<IInputService>().TextToSpeechRequested += spoken.Add;
                EngineLoop.Run(2);

                voice.onClick.Invoke();
                record.onClick.Invoke();
                Assert.True(dictation.Active);
                dictation.DictationEvents.OnFullTranscription.Invoke("How deep is the reservoir?");
                record.onClick.Invoke();
                Assert.False(dictation.Active);
                var answer = chat.GetChild(1).GetComponent<TextBox>();
                for (var i = 0; i < 300 && answer.ContentText != AIHost.Answer("How deep is the reservoir?"); i++) { EngineLoop.RunFrame(); System.Threading.Thread.Sleep(5); }

                Assert.Equal("How deep is the reservoir?", chat.GetChild(0).GetComponent<TextBox>().ContentText);
                Assert.Equal("General Assistant:", answer.transform.Find("Source").GetComponent<TMP_Text>().text);
                Assert.Equal(AIHost.Answer("How deep is the reservoir?"), answer.ContentText);
                Assert.Equal(new[] { answer.ContentText }, spoken);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TALNETO_HOST_MAP", null);
                System.Threading.Tasks.Task.Run(() => ai.StopAsync()).GetAwaiter().GetResult();
            }
        }
    }
}
