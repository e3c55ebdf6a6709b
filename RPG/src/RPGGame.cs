using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Common;
using JalraDex;

namespace RPG
{
	/// <summary>
	/// The game's start: creates the storage, settings, preferences, crash markers, content cache,
	/// sound and web services, updates them each frame and saves the options on exit.
	/// </summary>
	public class RPGGame : Game
	{
		public const string GameName = "RPG";

		GraphicsDeviceManager graphics;
		SpriteBatch spriteBatch;
		readonly string endpoint;

		/// <param name="endpoint">host:port of the web services, put first in the endpoint list; null keeps the list.</param>
		public RPGGame(string endpoint)
		{
			this.endpoint = endpoint;
			graphics = new GraphicsDeviceManager(this);
			Content = new MyContentManager(Services, "Content", true);
		}

		protected override void Initialize()
		{
			TaskSupport.initialize();
			ExceptionSupport.SubscribeMultiThreadCrashHandling();
			FileTools.Init(GameName);
			Constants.FileAccessPermitted = true;
			Constants.Load();
			if (endpoint != null)
			{
				Constants.web_endpoints = new[] { endpoint }.Concat(Constants.web_endpoints).ToArray();
				Constants.current_endpoint_index = 0;
			}
			Preferences.Load();
			ShutDownDetect.StartUp();
			base.Initialize();
		}

		protected override void LoadContent()
		{
			spriteBatch = new SpriteBatch(GraphicsDevice);
			Cache.initialize(new GameServices { GraphicsDevice = GraphicsDevice, graphics = graphics, spriteBatch = spriteBatch, contentManager = Content }, spriteBatch);
			AudioFile.Sound = new SoundManager();
			WebServices.init(Constants.current_endpoint);
			WebServices.PingAsync(3000, null);
			ShutDownDetect.LoadingCompleted();
		}

		protected override void Update(GameTime gameTime)
		{
			Time.Update();
			FileTools.Update();
			FileTools.Saves.Update();
			CoroutineManager.Update();
			MC.Update();
			AudioFile.Sound.update((float)gameTime.ElapsedGameTime.TotalMilliseconds);
			base.Update(gameTime);
		}

		protected override void Draw(GameTime gameTime)
		{
			GraphicsDevice.Clear(Color.Black);
			base.Draw(gameTime);
		}

		protected override void OnExiting(object sender, ExitingEventArgs args)
		{
			Preferences.Save();
			ShutDownDetect.Exiting();
			base.OnExiting(sender, args);
		}
	}
}
