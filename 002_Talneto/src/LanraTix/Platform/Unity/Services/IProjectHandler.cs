namespace Talneto.LanraTix.Platform.Unity.Services
{
	/// <summary>
	/// Base of the handlers that the project load and close events service calls.
	/// </summary>
	public interface IProjectHandler
	{
	}
}
