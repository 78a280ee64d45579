/*
 * Sends a prompt to OpenAI over HTTP and wraps the reply text in a Response. GetResponse takes one
 * of two paths: a single chat-completions POST, or the Assistants flow, which creates a thread
 * once, posts the prompt as a message, starts a run, polls the run until it ends, then reads the
 * thread's messages. Every request goes through SendCall, which builds a UnityWebRequest carrying
 * the key held in m_apiKeyToUse. That key is chosen in OnProjectLoad, which runs once in Awake and
 * again whenever the project events service calls this registered handler. Awake relies on
 * Construct having already supplied the injected services.
 */
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Projects;
using Talneto.LanraTix.Platform.Unity.Services;
using Newtonsoft.Json;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.AIIntegration
{
    public class AIConnection : MonoBehaviour, IProjectLoadHandler
    {
        /// <summary>
        /// Reads only the id field from thread and run creation replies; Newtonsoft matches the
        /// lowercase JSON names to these properties regardless of case and ignores other fields.
        /// </summary>
        public class IDInfo
        {
            public string Id { get; set; }
        }

        /// <summary>
        /// Only the status values compared in GetResponse's polling loop matter here.
        /// </summary>
        public class RunStatusInfo
        {
            public string Status { get; set; }
        }

        /// <summary>
        /// Shape of the thread message list: Data holds messages, each with content parts whose
        /// Text.Value carries the text.
        /// </summary>
        public class OpenAIMessages
        {
            public Data[] Data { get; set; }
        }

        public class Data
        {
            public string Role { get; set; }
            public Content[] Content { get; set; }
        }

        public class Content
        {
            public Text Text { get; set; }
        }

        public class Text
        {
            public string Value { get; set; }
        }

        /// <summary>
        /// Shape of a chat-completions reply; only the first choice's message content is read.
        /// </summary>
        public class OpenAIResponse
        {
            public Choice[] Choices { get; set; }
        }

        public class Choice
        {
            public Message Message { get; set; }
        }

        public class Message
        {
            public string Role { get; set; }
            public string Content { get; set; }
        }

        /// <summary>
        /// Fallback key, used when the active project supplies no key of its own.
        /// </summary>
        private readonly string m_lanraTixApiKey = "YOUR_OPENAI_API_KEY";
        /// <summary>
        /// Sent as the bearer token on every request; it stays empty until OnProjectLoad has run.
        /// </summary>
        private string m_apiKeyToUse = string.Empty;
        /// <summary>
        /// Assistants thread shared by all later assistant calls; it is set only when a thread is
        /// created and is never cleared in this class.
        /// </summary>
        private string m_threadID = string.Empty;


        private IProjectLoadAndCloseEventsService m_projectLoadAndCloseEventsService;
        private ILanraTixCloudService m_cloud;

        public int ProjectLoadCallbackIndex => 0;

        [Inject]
        private void Construct(IProjectLoadAndCloseEventsService projectLoadAndCloseEventsService, ILanraTixCloudService cloud)
        {
            m_projectLoadAndCloseEventsService = projectLoadAndCloseEventsService;
            m_cloud = cloud;
        }
        
        private void Awake()
        {
            m_projectLoadAndCloseEventsService.Register(this);
            // Called directly once so the key is set even if a project was already active before
            // this component registered.
            OnProjectLoad();
        }

        private void OnDestroy()
        {
            m_projectLoadAndCloseEventsService.UnRegister(this);
        }

        /// <summary>
        /// Every failed step returns an Error response, except the final message fetch. An
        /// assistant type other than ChatCompletion still takes the chat path when assistantID is
        /// null or empty.
        /// </summary>
        public async Task<Response> GetResponse(string prompt, AssistantType assistantType, string assistantID)
        {
            if (assistantType == AssistantType.ChatCompletion || string.IsNullOrEmpty(assistantID))
            {
                // Sends only the single user message with no history, so chat-path calls do not
                // depend on earlier prompts; isAssistant is false, so the Assistants beta header
                // is left out.
                var jsonResponse = await SendCall("https://api.openai.com/v1/chat/completions", JsonConvert.SerializeObject(new
                {

                    model = "gpt-4o-mini",
                    stream = false,
                    messages = new[]
                    {
                            new
                            {
                                role = "user",
                                content = prompt
                            }
                        }
                }), CallType.Post, false);

                // SendCall returns null on a connection or protocol error, so this check covers
                // failed requests; nothing useful is appended to the message in that case.
                if (string.IsNullOrEmpty(jsonResponse))
                {
                    return new Response(ResponseType.Error, "Prompt could not be send " + jsonResponse);
                }

                OpenAIResponse openAIResponse = JsonConvert.DeserializeObject<OpenAIResponse>(jsonResponse);
                // Only the first choice is used, with surrounding whitespace trimmed.
                return new Response(ResponseType.Success, openAIResponse.Choices[0].Message.Content.Trim());
            }
            else
            {
                if (string.IsNullOrEmpty(m_threadID))
                {
                    // The thread is created with an empty JSON object body and kept, so later
                    // prompts join the same conversation.
                    var jsonResponse = await SendCall("https://api.openai.com/v1/threads", JsonConvert.SerializeObject(new
                    {
                    }), CallType.Post);

                    // A failed creation leaves m_threadID null. The next check turns that into an
                    // error, and the next call tries to create the thread again.
                    IDInfo threadInfo = string.IsNullOrEmpty(jsonResponse) ? null : JsonConvert.DeserializeObject<IDInfo>(jsonResponse);
                    m_threadID = threadInfo?.Id;
                }

                if (string.IsNullOrEmpty(m_threadID))
                {
                    return new Response(ResponseType.Error, "Thread could not be created");
                }

                // Adds the prompt to the thread; the run started below then has the assistant
                // answer the thread.
                var messageResponse = await SendCall($"https://api.openai.com/v1/threads/{m_threadID}/messages", JsonConvert.SerializeObject(new
                {
                    role = "user",
                    content = prompt
                }), CallType.Post);

                if (string.IsNullOrEmpty(messageResponse))
                {
                    return new Response(ResponseType.Error, "Prompt could not be send " + messageResponse);
                }

                var assistantResponse = await SendCall($"https://api.openai.com/v1/threads/{m_threadID}/runs", JsonConvert.SerializeObject(new
                {
                    assistant_id = assistantID
                }), CallType.Post);

                if (string.IsNullOrEmpty(assistantResponse))
                {
                    return new Response(ResponseType.Error, "Assistant could not be run " + assistantResponse);
                }

                // The run's id is needed to build the polling URL.
                IDInfo runInfo = JsonConvert.DeserializeObject<IDInfo>(assistantResponse);

                // Polls until the status is completed, or until it is failed, cancelled or
                // expired, which count as errors. Any other status keeps the loop going, and a
                // poll request that fails ends the loop as an error.
                bool completed = false;
                bool hasError = false;
                while (!completed)
                {
                    var run = await SendCall($"https://api.openai.com/v1/threads/{m_threadID}/runs/{runInfo.Id}", string.Empty, CallType.Get);
                    if (!string.IsNullOrEmpty(run))
                    {
                        string status = JsonConvert.DeserializeObject<RunStatusInfo>(run).Status;
                        completed = status == "completed";
                        if (status == "failed" || status == "cancelled" || status == "expired")
                        {
                            completed = true;
                            hasError = true;
                        }
                    }
                    else
                    {
                        completed = true;
                        hasError = true;
                    }
                }

                if (hasError)
                {
                    return new Response(ResponseType.Error, "Run could not be completed");
                }

                // The first message in the returned list is read as the assistant's reply.
                var messages = await SendCall($"https://api.openai.com/v1/threads/{m_threadID}/messages", string.Empty, CallType.Get);
                if (string.IsNullOrEmpty(messages))
                {
                    // This failure returns null rather than an Error response, so callers must
                    // handle both.
                    return null;
                }
                OpenAIMessages mess = JsonConvert.DeserializeObject<OpenAIMessages>(messages);
                return new Response(ResponseType.Success, mess.Data[0].Content[0].Text.Value);
            }
        }

        public void OnProjectLoad()
        {
            CloudProject project;
            project = m_cloud.Projects.ActiveProject;
            // Uses the active project's AI key when present; no active project, no AI settings or
            // an empty key all fall back to m_lanraTixApiKey.
            m_apiKeyToUse = !string.IsNullOrEmpty(project?.AiSettings?.ApiKey) ? project.AiSettings.ApiKey : m_lanraTixApiKey;
        }

        /// <summary>
        /// Returns the response body, or null after logging on a connection or protocol error. An
        /// empty jsonString sends no body, which is how the GET calls are made. isAssistant adds
        /// the Assistants beta header.
        /// </summary>
        public async Task<string> SendCall(string url, string jsonString, CallType callType, bool isAssistant = true)
        {
            UnityWebRequest request = new UnityWebRequest(url, callType == CallType.Post ? "POST" : "GET");
            if (!string.IsNullOrEmpty(jsonString))
            {
                byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonString);
                request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            }
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Authorization", $"Bearer {m_apiKeyToUse}");

            if (isAssistant)
            {
                request.SetRequestHeader("OpenAI-Beta", "assistants=v2");
            }
            if (callType == CallType.Post)
            {
                // Content-Type is set only for POST, since the GET calls carry no body.
                request.SetRequestHeader("Content-Type", "application/json");
            }

            UnityWebRequestAsyncOperation operation = request.SendWebRequest();

            // Yields on each pass until the operation finishes, so the caller awaits without
            // blocking Unity's main thread.
            while (!operation.isDone)
            {
                await Task.Yield();
            }
            // Any other result falls through and returns the downloaded text.
            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.LogError("Error: " + request.error);
                return null;
            }
            return request.downloadHandler.text;
        }
    }
}
