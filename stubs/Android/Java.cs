// Stand-in for Mono.Android's Java.Lang and Java.IO types: only the members the project calls.
namespace Java.Lang
{
	public class Object { }

	/// <summary>A Java exception as Xamarin surfaces it: a .NET exception.</summary>
	public class Exception : System.Exception
	{
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
		public string AbsolutePath { get; private set; }
	}
}
