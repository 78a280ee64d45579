/*
 * Event data carrying any arguments the caller supplies for a sync command.
 */
using System;

namespace Talneto.LanraTix.Platform.Core.CommandSystem
{
	public class SyncCommandEventArgs : EventArgs
	{
		public object[] Args { get; set; }

		public SyncCommandEventArgs(params object[] args)
		{
			Args = args;
		}
	}
}
