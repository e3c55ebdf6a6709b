using System;
using Common;

namespace RPG
{
	/// <summary>
	/// The desktop launcher, doing the Android host's part: it sets the activity that dialogs and
	/// exception reports use and runs the game. An optional first argument host:port names the web
	/// endpoint.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			ExceptionSupport.Activity = new Android.App.Activity();
			using (var game = new RPGGame(args.Length > 0 ? args[0] : null))
				game.Run();
		}
	}
}
