/*
 * Both WriteLine overloads have empty bodies, so LogMessage and LogError act only by raising
 * MessageLogged with the severity, the text and, for LogError, the exception. LogMessage passes
 * null in place of an exception.
 */
using System;

namespace Common
{
	public class MyDebug
	{
		public const bool outputToScreen = false;
		public static FixedList<string> screen_buffer = new FixedList<string>(20);
		public static void WriteLine(string textline) {
		}
		public static void WriteLine(object o) {
		}



		public static event Action<int, string, Exception> MessageLogged;
		public static void LogMessage(int severity_0_to_10, string error_description) {
			WriteLine(error_description);
			if (MessageLogged != null) MessageLogged(severity_0_to_10, error_description, null);
		}
		public static void LogError(int severity_0_to_10, string error_description, Exception e) {
			WriteLine(error_description);
			if (MessageLogged != null) MessageLogged(severity_0_to_10, error_description, e);
		}


	}
}
