/*
 * Mutable holder for startup values: whether startup came from a deep link, the server, and the
 * user and project ids.
 */
using Talneto.LanraTixPlatform.Platform.Core.Cloud.Infrastructure;
namespace Talneto.LanraTix.Geology.Unity.Services.Interfaces
{
    public class StartUpDetails
    {
        public bool IsDeeplink { get; set; }
        public LanraTixServer Server { get; set; }
        public string UserId { get; set; }
        public string ProjectId { get; set; }
    }
}
