using Talneto.LanraTix.Platform.Core.CommandSystem;

namespace Talneto.LanraTix.Platform.Unity.Commands.CommandDtos
{
    /*
     * Helper class to enable through-whole-networking typed DTOs for services change notifications
     */
    public class ServicePropertyCommandDto<T> : ICommandDto, IServicePropertyCommandDto
    {
        /// <summary>
        /// Identifies the service whose property changed; PropertyName and Value carry the typed
        /// new value.
        /// </summary>
        public string Id { get; set; }
        public string PropertyName { get; set; }
        public T Value { get; set; }
    }
}
