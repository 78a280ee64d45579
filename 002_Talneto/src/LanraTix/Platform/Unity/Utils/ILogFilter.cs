using Talneto.LanraTix.Platform.Unity.Services;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
    /// <summary>
    /// Decides whether a log call may pass, based on the filter type and the calling method.
    /// </summary>
    public interface ILogFilter
    {
        /// <summary>
        /// Gets the type of the filter
        /// </summary>
        public LogFilterType FilterType { get; }
        
        /// <summary>
        /// Checks if the caller is allowed to log a message when the CallingMethodFilter is enabled.
        /// </summary>
        public bool IsAllowed(string caller);
    }
}
