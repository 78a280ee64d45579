/*
 * Lets code on any thread hand work to the Unity main thread and await it when needed. Callers
 * push delegates into concurrent queues. Each Update raises OnUpdate and drains the light queue,
 * then the heavy queue, each with a per-frame cap. It then starts awaited heavy work while the
 * busy count allows and runs the frame-wait callbacks that LateUpdate collected. The
 * task-returning helpers pair each queued delegate with a TaskCompletionSource, so the caller
 * resumes once the delegate has run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Unity.Services;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
	public class UnityThreadHelperService : Singleton<UnityThreadHelperService>, IUnityThreadHelperService
	{
		public event Action OnUpdate;
		public event Action OnQuit;

		private int m_maxActionsPerUpdate = 100;
		private int m_maxHeavyActionsPerUpdate = 3;
		private int m_maxConcurrentHeavyAwaitActions = 1;
		private ConcurrentQueue<Action> m_lightQueue = new();
		private ConcurrentQueue<Action> m_heavyActionQueue = new();
		private ConcurrentQueue<Func<Task>> m_heavyActionAwaitQueue = new();
		private ConcurrentQueue<Action> m_nextFrameQueue = new();
		/// <summary>
		/// Callbacks collected by the last LateUpdate. Update runs them once, and the next
		/// LateUpdate replaces the array, so none runs twice.
		/// </summary>
		private Action[] m_waitFrameActions = new Action[] { };

		private int m_mainThreadId;
		private int m_heavyBusyCount;


		/// <summary>
		/// Returns the current singleton, or builds a GameObject with this component when none is
		/// set; its Awake then records the main thread id.
		/// </summary>
		public static UnityThreadHelperService GetOrCreate()
		{
			UnityThreadHelperService instance = Singleton<UnityThreadHelperService>.Instance;

			if ( Singleton<UnityThreadHelperService>.Instance == null )
			{
				instance = new GameObject("UnityThreadHelper").AddComponent<UnityThreadHelperService>();
				DontDestroyOnLoad(instance);
			}

			return instance;
		}

		public bool IsMainThread
		{
			get { return Thread.CurrentThread.ManagedThreadId == m_mainThreadId; }
		}

		protected override void Awake()
		{
			base.Awake();
			m_mainThreadId = Thread.CurrentThread.ManagedThreadId;

			if ( Singleton<UnityThreadHelperService>.Instance?.gameObject == null )
			{
				Singleton<UnityThreadHelperService>.Instance = this;
			}
		}

		private void Update()
		{
			OnUpdate?.Invoke();
			UpdateActionQueue();

			// Runs after the queue drain, so a WaitForNextFrame awaiter resumes after that frame's
			// queued work.
			foreach ( var b in m_waitFrameActions )
			{
				b?.Invoke();
			}
		}

		private void LateUpdate()
		{
			// Takes everything queued since the last LateUpdate. A callback enqueued during Update
			// of frame N is run by Update of frame N+1.
			List<Action> snapshot = new List<Action>();

			while ( m_nextFrameQueue.TryDequeue(out Action next) )
			{
				snapshot.Add(next);
			}

			m_waitFrameActions = snapshot.ToArray();
		}

		public async Task EnsureMainThreadAwait(Action action)
		{
			// On the main thread the action runs inline inside EnsureMainThread, so the task is
			// already complete when awaited.
			TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();
			// The task completes only after the caller's action has run. If the action throws, the
			// task completes with that exception.
			EnsureMainThread(() => RunAndComplete(source, () => action?.Invoke()));

			await source.Task;
		}

		/// <summary>
		/// Runs the work and completes the source with true, or with the exception the work threw.
		/// </summary>
		private static void RunAndComplete(TaskCompletionSource<bool> source, Action work)
		{
			try
			{
				work();
				source.SetResult(true);
			}
			catch ( Exception e )
			{
				source.SetException(e);
			}
		}

		/// <summary>
		/// Awaits the work and completes the source with true, or with the exception the work threw.
		/// </summary>
		private static async Task RunAndCompleteAsync(TaskCompletionSource<bool> source, Func<Task> work)
		{
			try
			{
				await work();
				source.SetResult(true);
			}
			catch ( Exception e )
			{
				source.SetException(e);
			}
		}


		public void EnsureMainThread(Action action)
		{
			if ( IsMainThread )
			{
				action?.Invoke();
				return;
			}

			// Past 5000 waiting actions only an error is logged; the action is still queued.
			if ( m_lightQueue.Count > 5000 )
			{
				DebugTools.LogError("Action queue overflow! Expect Framedrops");
			}

			EnqueueLightAction(action);
		}


		public async Task WaitForFrames(int frameCount)
		{
			for ( int i = 0; i < frameCount; i++ )
			{
				await WaitForNextFrame();
			}
		}

		public async Task WaitForNextFrame()
		{
			TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();
			m_nextFrameQueue.Enqueue(() =>
			{
				source.SetResult(true);
			});

			await source.Task;
		}

		public void EnqueueLightAction(Action action)
		{
			m_lightQueue.Enqueue(action);
		}

		public void QueueHeavyActionItem(Action action)
		{
			m_heavyActionQueue.Enqueue(action);
		}

		/// <summary>
		/// Queues the factory for UpdateHeaviest, which starts it only while the busy count is
		/// below its limit.
		/// </summary>
		private void ExecuteHeavyOperationAwaitable(Func<Task> task)
		{
			try
			{
				m_heavyActionAwaitQueue.Enqueue(() => task());
			}
			catch ( Exception e )
			{
				DebugTools.LogError(e);
			}
		}


		public async Task<T> QueueLightTask<T>(Func<T> call)
		{
			return await QueueTask(call, EnqueueLightAction);
		}


		public async Task<T> QueueHeavyOperationAsync<T>(Func<T> call, int delayFrame = 100)
		{
			return await QueueTask(call, QueueHeavyActionItem, delayFrame);
		}

		public async Task<T> QueueHeavyOperationTaskAsync<T>(Func<Task<T>> call, int delayFrame = 100)
		{
			// UpdateHeavy starts this factory and drops its task, so this path is bounded by the
			// heavy per-frame cap, not by m_heavyBusyCount.
			return await QueueTaskAwait(call, x =>
			{
				QueueHeavyActionItem(() => x?.Invoke());
			}, delayFrame);
		}

		public async Task QueueHeavyOperationsAwaitable(Func<Task> call, int delayFrame = 100)
		{
			await QueueTaskAwait(call, ExecuteHeavyOperationAwaitable, delayFrame);
		}

		public async Task<T> QueueHeavyOperationsAwaitable<T>(Func<Task<T>> call, int delayFrame = 100)
		{
			return await QueueTaskAwait(call, ExecuteHeavyOperationAwaitable, delayFrame);
		}


		private async Task QueueTaskAwait(Func<Task> call, Action<Func<Task>> queueAdderFunc, int delayFrame = 10)
		{
			try
			{
				TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();

				// The queue only decides when to start. The factory hops to the thread pool and
				// queues call on the light queue, so call runs on the main thread. The double
				// await waits first for call to run, then for the task it returned.
				queueAdderFunc(() => Task.Run(() => RunAndCompleteAsync(source, async () => await await QueueLightTask(call))));

				await source.Task;
			}
			catch ( Exception e )
			{
				DebugTools.LogError($"{e}");
			}
		}

		private async Task<T> QueueTaskAwait<T>(Func<Task<T>> call, Action<Func<Task>> queueAdderFunc, int delayFrame = 10)
		{
			T result;
			TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();
			result = default;

			try
			{
				// result is assigned before source completes, so the value returned is the call's.
				// Any failure is logged and default(T) returned.
				queueAdderFunc(() => Task.Run(() => RunAndCompleteAsync(source, async () => result = await await QueueLightTask(call))));

				await source.Task;
			}
			catch ( Exception e )
			{
				DebugTools.LogError($"{e}");
			}

			return result;
		}

		/// <summary>
		/// Example: if call throws, source faults, the catch logs it and the caller receives
		/// default(T), not an exception.
		/// </summary>
		private async Task<T> QueueTask<T>(Func<T> call, Action<Action> queueAdderFunc, int delayFrame = 10)
		{
			T result;
			TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();
			result = default;

			try
			{
				// The result is written before SetResult, so the awaiting code always reads the
				// assigned value. If the call throws, source completes with that exception.
				queueAdderFunc(() => RunAndComplete(source, () => result = call()));

				await source.Task;
			}
			catch ( Exception e )
			{
				DebugTools.LogError($"{e}");
			}

			return result;
		}


		private void UpdateActionQueue()
		{
			UpdateLightQueue();
			UpdateHeavy();
			UpdateHeaviest();
		}

		private void UpdateLightQueue()
		{
			int i = 0;
			// l never advances. The loop ends when the queue is empty or once i passes
			// m_maxActionsPerUpdate, giving 101 actions with the default 100. Actions enqueued by
			// running actions count toward the same frame.
			for ( int l = 0; l < m_lightQueue.Count; )
			{
				if ( i > m_maxActionsPerUpdate )
				{
					break;
				}

				i++;

				if ( m_lightQueue.TryDequeue(out Action action) )
				{
					action?.Invoke();
				}
			}
		}

		private void UpdateHeavy()
		{
			int count = 0;
			// Same pattern as the light queue: with the default 3, up to 4 heavy actions run per
			// frame.
			for ( int i = 0; i < m_heavyActionQueue.Count; )
			{
				if ( count > m_maxHeavyActionsPerUpdate )
				{
					break;
				}

				count++;

				if ( m_heavyActionQueue.TryDequeue(out Action action) )
				{
					action?.Invoke();
				}
			}
		}


		private bool CanStartNewHeavyAction => m_heavyBusyCount < m_maxConcurrentHeavyAwaitActions;


		// ReSharper disable once InconsistentNaming
		private async void UpdateHeaviest()
		{
			// Update does not await this method, which returns at its first await. The busy count
			// is raised before that await, so later frames' calls return here until the running
			// action ends.
			if ( !CanStartNewHeavyAction )
			{
				return;
			}

			for ( int i = 0; i < m_heavyActionAwaitQueue.Count; )
			{
				Func<Task> _nextHeavyAction;

				if ( !CanStartNewHeavyAction )
				{
					break;
				}

				if ( m_heavyActionAwaitQueue.TryDequeue(out _nextHeavyAction) )
				{
					if ( _nextHeavyAction != null )
					{
						Interlocked.Increment(ref m_heavyBusyCount);

						try
						{
							await Task.Run(async () =>
							{
								await _nextHeavyAction();
							});
						}
						catch ( Exception e )
						{
							DebugTools.LogError(e);
						}

						// Reached after success or a logged failure, freeing the slot so this same
						// call may start the next queued action.
						Interlocked.Decrement(ref m_heavyBusyCount);
					}
				}
			}
		}


		public async Task<bool> WaitUntilTrue(Func<bool> Condition, int delay = 20, float timeOut = 30)
		{
			return await WaitUntil(Condition, delay, timeOut);
		}

		/// <summary>
		/// Polls Condition every delay milliseconds. Example: started at Time.time 10 with timeOut
		/// 30, it returns false at the first check after 40. A negative timeOut never times out.
		/// </summary>
		public static async Task<bool> WaitUntil(Func<bool> Condition, int delay = 20, float timeOut = 30.0f)
		{
			float _startTime = Time.time;

			while ( !Condition() )
			{
				if ( timeOut >= 0 )
				{
					if ( _startTime + timeOut < Time.time )
					{
						DebugTools.LogError($"Timeout for WaitUntil reached in {timeOut}s");
						return false;
					}
				}

				await Task.Delay(delay);
			}

			return true;
		}


		protected override void OnDestroy()
		{
			base.OnDestroy();
			OnQuit?.Invoke();
		}
	}


	/// <summary>
	/// Each overload does nothing when the delegate is null and otherwise calls it with the given
	/// arguments.
	/// </summary>
	public static class ActionExtensions
	{
		public static void RaiseEvent(this Action action)
		{
			if ( action == null )
			{
				return;
			}

			action();
		}

		public static void RaiseEvent<T>(this Action<T> action, T arg)
		{
			if ( action == null )
			{
				return;
			}

			action(arg);
		}

		public static void RaiseEvent<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
		{
			if ( action == null )
			{
				return;
			}

			action(arg1, arg2);
		}

		public static void RaiseEvent<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
		{
			if ( action == null )
			{
				return;
			}

			action(arg1, arg2, arg3);
		}

		public static void RaiseEvent<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2,
			T3 arg3, T4 arg4)
		{
			if ( action == null )
			{
				return;
			}

			action(arg1, arg2, arg3, arg4);
		}
	}
}
