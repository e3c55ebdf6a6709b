using System;
using System.IO;
using Xunit;

// The project keeps its state in statics (FileTools, Cache, the console dialog): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// MonoGame takes the first thread that touches it for its UI thread: every test's graphics and
	/// sound work runs on this one.
	/// </summary>
	static class UiThread
	{
		static readonly System.Collections.Concurrent.BlockingCollection<Action> work = new System.Collections.Concurrent.BlockingCollection<Action>();

		static UiThread()
		{
			new System.Threading.Thread(() => { foreach (var action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
		}

		static readonly System.Collections.Generic.List<object> kept = new System.Collections.Generic.List<object>();

		/// <summary>
		/// Keeps a game that has run from being disposed: SDL crashes deleting a GL context once a
		/// later game has started in the same process.
		/// </summary>
		public static void Keep(object game) { kept.Add(game); }

		public static void Run(Action action)
		{
			System.Runtime.ExceptionServices.ExceptionDispatchInfo error = null;
			using (var done = new System.Threading.ManualResetEventSlim())
			{
				work.Add(() =>
				{
					try { action(); }
					catch (Exception e) { error = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e); }
					done.Set();
				});
				done.Wait();
			}
			error?.Throw();
		}
	}

	static class TempDir
	{
		/// <summary>A new empty folder under the system's temporary folder.</summary>
		public static string Make()
		{
			var path = Path.Combine(Path.GetTempPath(), "rpgtests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
