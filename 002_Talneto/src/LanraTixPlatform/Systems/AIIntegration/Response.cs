/*
 * Immutable outcome type plus text, returned by GetResponse; Message holds either the reply or an
 * error description.
 */
namespace Talneto.LanraTixPlatform.Systems.AIIntegration
{
    public class Response
    {
        public Response(ResponseType responseType, string message)
        {
            ResponseType = responseType;
            Message = message;
        }

        public ResponseType ResponseType { get; private set; }
        public string Message { get; private set; }
    }
}
