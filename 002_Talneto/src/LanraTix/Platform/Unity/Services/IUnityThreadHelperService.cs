using System;
using System.Threading.Tasks;

namespace Talneto.LanraTix.Platform.Unity.Services
{
	/// <summary>
	/// Moves work onto the Unity main thread and spreads heavy jobs across frames.
	/// </summary>
	public interface IUnityThreadHelperService
	{
		event Action OnUpdate;

		event Action OnQuit;

		/// <summary>
		/// Light actions are queued to run soon on the main thread, with no frame delay.
		/// </summary>
		void EnqueueLightAction(Action action);

		/// <summary>
		/// Runs the action right away when called on the main thread, otherwise queues it.
		/// </summary>
		void EnsureMainThread(Action action);

		Task EnsureMainThreadAwait(Action action);

		bool IsMainThread { get; }

		/// <summary>
		/// Completes once count frames have gone by.
		/// </summary>
		Task WaitForFrames(int count = 1);

		Task<T> QueueLightTask<T>(Func<T> call);

		/// <summary>
		///     Run a task version on the main thread but execute it first and it always "use up" a frame to ensure it operates at
		///     lower priority.
		/// </summary>
		Task<T> QueueHeavyOperationAsync<T>(Func<T> operation, int delayFrame = 100);

		/// <summary>
		/// Variants that await the task returned by the operation before they complete.
		/// </summary>
		Task<T> QueueHeavyOperationsAwaitable<T>(Func<Task<T>> operation, int delayFrame = 100);
		Task QueueHeavyOperationsAwaitable(Func<Task> operation, int delayFrame = 100);

		/// <summary>
		///     Same as Heavy operation but awaits the returned task.
		/// </summary>
		Task<T> QueueHeavyOperationTaskAsync<T>(Func<Task<T>> call, int delayFrame = 100);

		/// <summary>
		/// Explicitly enqueue an Heavy Operation Item (Action) that is not a task.
		/// </summary>
		void QueueHeavyActionItem(Action action);
		
		/// <summary>
		/// Checks Condition every delay milliseconds and returns false once timeOut passes; delay
		/// and timeOut are probably in different units, so check before changing them.
		/// </summary>
		Task<bool> WaitUntilTrue(Func<bool> Condition, int delay = 20, float timeOut = 30);

	}
}
