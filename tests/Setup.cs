using System;
using System.IO;
using Xunit;

// The project keeps its state in statics (FileTools, Cache, the console dialog): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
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
