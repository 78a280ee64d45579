/*
 * Static logging front end. Log, LogWarning, LogError and LogException all pass through DoLog.
 * DoLog drops the message when logging is inactive or the filter rejects the caller. Otherwise it
 * raises OnLog and writes to the Unity log, tagged with the caller's script name. The Console line
 * after each DoLog call is written even when DoLog returned early.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.Rest;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
	public static class DebugTools
	{
		/// <summary>
		/// Both delegates are read on every log call, so assigning new ones changes behaviour at
		/// once. By default logging is active and other log output is not muted.
		/// </summary>
		public static Func<bool> GetActiveFunc = () => true;
		public static Func<bool> GetDebugToolsMessagesFunc = () => false;

		public static bool Active
		{
			get { return GetActiveFunc(); }
		}

		public static bool OnlyDebugToolsMessages
		{
			get { return GetDebugToolsMessagesFunc(); }
		}

		public static ILogFilter Filter;

		public static UnityEngine.Application.LogCallback OnLog;

		private static void DoLog(Action<string> logAction, string caller, object msg, LogType type)
		{
			if (!Active)
			{
				return;
			}

			if (Filter != null && !Filter.IsAllowed(caller))
			{
				return;
			}

			if (OnlyDebugToolsMessages)
			{
				Debug.unityLogger.logEnabled = true;
			}

			OnLog?.Invoke($"{msg}", "", type);
			logAction($"[DebugTools][{CleanCallerScriptName(caller)}]: {msg}");

			if (OnlyDebugToolsMessages)
			{
				Debug.unityLogger.logEnabled = false;
			}
		}

		public static void Log(object msg, [System.Runtime.CompilerServices.CallerFilePath] string caller = "")
		{
			DoLog(Debug.Log, caller, msg, LogType.Log);
			Console.WriteLine("LANRATIX LOG:" + msg);
		}

		public static void LogWarning(object msg, [System.Runtime.CompilerServices.CallerFilePath] string caller = "")
		{
			DoLog(Debug.LogWarning, caller, msg, LogType.Warning);
			Console.WriteLine("LANRATIX WARNING: " + msg);
		}

		public static void LogError(object msg, [System.Runtime.CompilerServices.CallerFilePath] string caller = "")
		{
			DoLog(Debug.LogError, caller, msg, LogType.Error);
			Console.WriteLine("LANRATIX ERROR: " + msg);
		}

		public static void LogException(Exception e, [System.Runtime.CompilerServices.CallerFilePath] string caller = "")
		{
			// Cancelled tasks are ignored completely, with no Unity or Console output.
			if (e is TaskCanceledException)
			{
				return;
			}

			if (e is RestException re)
			{
				DoLog(Debug.LogError, caller, re, LogType.Exception);
				Console.WriteLine($"REST EXCEPTION: {re.StatusCode} " + e.Message);

				return;
			}

			DoLog(Debug.LogError, caller, e, LogType.Exception);
			Console.WriteLine("LANRATIX EXCEPTION: " + e.Message);
		}

		public static string CleanCallerScriptName(string callerFilePath)
		{
			// For example, "C:\\proj\\Foo.cs" gives "Foo". Only backslashes are split, so
			// "a/b/Foo.cs" gives "a/b/Foo". "Foo.Bar.cs" gives "Foo".
			return callerFilePath.Split('\\').Last().Split('.').First();
		}
	}
}
