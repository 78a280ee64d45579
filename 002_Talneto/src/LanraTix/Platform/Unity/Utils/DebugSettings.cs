using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
	/// <summary>
	/// A settings asset for debugging
	/// </summary>
	public class DebugSettings : ScriptableObject
	{
		/// <summary>
		/// Read by the code that sets up logging for classes outside DebugTools.
		/// </summary>
		[Header("Classes not using DebugTools")]
		public bool EnableExternalLogging;

		[Header("Classes using DebugTools logging methods")]
		public bool EnableDebugToolsLogging;
	}
}
