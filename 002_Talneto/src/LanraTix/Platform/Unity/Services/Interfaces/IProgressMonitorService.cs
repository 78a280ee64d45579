using System;

using Talneto.LanraTix.Platform.Core.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Unity.Services.Interfaces
{
	/// <summary>
	/// Tracks loading progress and its phase for the progress display.
	/// </summary>
	public interface IProgressMonitorService : IService
	{
		event Action<float> ProgressUpdated;

		event Action<ProgressType> ProgressTypeUpdated;

		/// <summary>
		/// Currently this is when a project list is fetched, but might also be used to inform
		/// other loadihng process
		/// </summary>
		ProgressType ProgressType { get; set; }

		/// <summary>
		/// The phase set before the current one.
		/// </summary>
		ProgressType PreviousProgressType { get; }

		/// <summary>
		/// Generic for downloading but not fully loading anything, intended for a larger long wait.
		/// The facility indicator will switch back to spinner and license text.
		/// </summary>
		void StartPreload();

		/// <summary>
		/// This now means setting up the projects, later during the transition, there will be a switch to licenserights service and carosuell
		/// </summary>
		void StartLoading();

		/// <summary>
		/// Ends the display started by StartPreload or StartLoading.
		/// </summary>
		void StopLoading();

		/// <summary>
		/// This is NOT the server progress updated.
		/// </summary>
		/// <param name="progress"> 0 - 1 </param>
		void ProgressUpdate(float progress);

		/// <summary>
		/// Called once room states have been read.
		/// </summary>
		void OnRoomStatesRead();
	}
}
