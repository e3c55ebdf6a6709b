// Stand-in for Mono.Android's Android.Runtime namespace: only the members the project calls.
using System;

namespace Android.Runtime
{
	/// <summary>Stand-in for the linker hint attribute; it does nothing off the device.</summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute
	{
		public bool AllMembers;
	}

	public class RaiseThrowableEventArgs : EventArgs
	{
		public RaiseThrowableEventArgs(Exception e) { Exception = e; }
		public Exception Exception { get; private set; }
		public bool Handled { get; set; }
	}

	public static class AndroidEnvironment
	{
		/// <summary>Raised with an exception that reached the UI thread's loop unhandled.</summary>
		public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

		// As the device does: the handlers see the exception first; it goes on only if none handled it.
		internal static void RaiseUnhandled(Exception e)
		{
			var args = new RaiseThrowableEventArgs(e);
			UnhandledExceptionRaiser?.Invoke(null, args);
			if (!args.Handled)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
		}
	}

	public static class ResourceIdManager
	{
		public static void UpdateIdValues() { }
	}
}
