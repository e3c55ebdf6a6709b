/*
 * The real game is started on the shared UI thread against a local game server. An ExitWhen
 * component ends the run once a condition holds or its frame budget runs out. The test then checks
 * what the start left behind: the endpoint in use, the storage folders derived from
 * EXTERNAL_STORAGE, the loaded fallback texture and sound, both option files, and the absence of
 * any marker files. A second start, against a port with no server, shows that an option changed
 * during the first run was saved and that the game stays offline. Finally the test drives the
 * start-up marker files by hand.
 */
using System;
using System.IO;
using Common;
using JalraDex;
using Microsoft.Xna.Framework;
using RPG;
using Xunit;

namespace Tests
{
	/// <summary>Ends the game once the condition holds, or after a number of frames.</summary>
	class ExitWhen : GameComponent
	{
		readonly Func<bool> condition;
		int frames;
		public ExitWhen(Game game, int frames, Func<bool> condition) : base(game) { this.frames = frames; this.condition = condition; }
		public override void Update(GameTime gameTime)
		{
			// The frame count is decremented first, so the game exits by the given frame at the
			// latest. Once the count reaches zero, the condition is no longer evaluated.
			if (--frames <= 0 || condition())
				Game.Exit();
		}
	}

	public class StartTests
	{
		/// <summary>Runs the real start until the condition holds or 300 frames have passed.</summary>
		static void RunGame(string endpoint, Func<bool> until)
		{
			ExceptionSupport.Activity = new Android.App.Activity();
			UiThread.Run(() =>
			{
				var game = new RPGGame(endpoint);
				game.Components.Add(new ExitWhen(game, 300, until));
				game.Run();
				// The finished game is kept alive so it is never disposed once a later test starts
				// another game.
				UiThread.Keep(game);
			});
		}

		[Fact]
		public void StartSetsUpTheGameAndSavesOptionsOnExit()
		{
			string device = TempDir.Make();
			Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", device);
			string saves = Path.Combine(device, "Data", RPGGame.GameName, "Saves");
			var server = new GameServer.Server(ServerFixture.FreePort());
			server.Start();
			try
			{
				// Both values are cleared so that the NotNull checks below prove this start loaded
				// them.
				Cache.TextureMissing = null;
				AudioFile.Sound = null;
				// The condition changes an option on every frame and ends the run as soon as the
				// server has been reached.
				RunGame("127.0.0.1:" + server.Port, () => { Preferences.instance.favored_language = 2; return WebServices.is_online_cached; });
				Assert.True(WebServices.is_online_cached);
				Assert.Equal("127.0.0.1:" + server.Port, Constants.current_endpoint);
				Assert.Equal(saves, ((FileManager_StorageFolder)FileTools.Saves).BaseFolder);
				Assert.Equal(Path.Combine(device, "Data", RPGGame.GameName, "Data"), ((FileManager_StorageFolder)FileTools.Content).BaseFolder);
				Assert.IsType<ZipManager_SharpZipLib>(FileTools.ZipSaves);
				Assert.NotNull(Cache.TextureMissing);
				Assert.NotNull(AudioFile.Sound);
				Assert.True(File.Exists(Path.Combine(saves, "Options.rvdata")));
				Assert.True(File.Exists(Path.Combine(saves, "Options_0.rvdata")));
				Assert.Empty(Directory.GetFiles(saves, "*.mrk"));
			}
			finally
			{
				server.Stop();
			}

			// the second start finds the option changed during the first; a closed port leaves it offline
			Preferences.instance = null;
			// FreePort gives a port with no server listening, so the start stays offline and runs
			// all 300 frames.
			RunGame("127.0.0.1:" + ServerFixture.FreePort(), () => false);
			Assert.Equal(2, Preferences.instance.favored_language);
			Assert.False(WebServices.is_online_cached);

			// a start that never completes loading is counted as failed at the next one
			ShutDownDetect.StartUp();
			Assert.True(File.Exists(Path.Combine(saves, "Startup_00.mrk")));
			// A second StartUp while Startup_00.mrk still exists counts one failed start.
			// LoadingCompleted swaps that marker for GamePlay_00.mrk, and Exiting removes every
			// marker.
			ShutDownDetect.StartUp();
			Assert.Equal(1, ShutDownDetect.failedStarts);
			Assert.False(ShutDownDetect.RegularShutdown);
			ShutDownDetect.LoadingCompleted();
			Assert.False(File.Exists(Path.Combine(saves, "Startup_00.mrk")));
			Assert.True(File.Exists(Path.Combine(saves, "GamePlay_00.mrk")));
			ShutDownDetect.Exiting();
			Assert.Empty(Directory.GetFiles(saves, "*.mrk"));
		}
	}
}
