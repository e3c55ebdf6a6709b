/*
 * Keeps per-folder caches of textures, fonts, sounds and songs loaded through one shared content
 * manager, keyed by file name (plus hue for textures), with placeholder fallbacks when files are
 * missing. initialize must run first: it stores the device, sprite batch and content manager and
 * creates every dictionary the getters write into. Public getters such as Face, Battler or BGM go
 * through one loader per asset kind, which looks up the key, loads on a miss and wraps the asset
 * in a Resource. Step, Clear and the narrower clear methods age entries by a per-resource counter
 * and drop them, while ReleaseFile, MEMCLR and OnGameResumed release or reload assets explicitly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Common;

namespace RPG
{
	static public class Cache
	{
		/// <summary>
		/// RenderTarget containing modified Actor1 graphics.
		/// </summary>
		public static RenderTarget2D ActorGraphics;

		/// <summary>
		/// RenderTarget containing modified Actor World graphics.
		/// </summary>
		public static RenderTarget2D ActorWorldGraphics;
		
		/// <summary>
		/// RenderTarget containing modified Actor1 battle graphics.
		/// </summary>
		public static RenderTarget2D ActorBattleGraphics;

		/// <summary>
		/// RenderTarget containing modified network actor sprite.
		/// </summary>
		public static RenderTarget2D NetBattleGraphics;		


		/// <summary>
		/// Red-purple test pattern
		/// </summary>
		public static Texture2D TextureMissing;
		
		/// <summary>
		/// When true, Animation prefixes every name with original/, so animation files are read
		/// from that subfolder and cached under the prefixed key.
		/// </summary>
		static public bool FullScaleAnimations = true;
		
		public static SDictionary<string, Resource> Faces;
		public static SDictionary<string, Resource> Characters;
		public static SDictionary<string, Resource> Systems;
		public static SDictionary<string, Resource> Pictures;
		public static SDictionary<string, Resource> Animations;
		public static SDictionary<string, Resource> Battlers;
		public static SDictionary<string, Resource> Parallaxes;
		public static SDictionary<string, Resource> flashTextures;
		public static SDictionary<string, Resource> Fonts;
		public static SDictionary<string, Resource> SElist;
		public static SDictionary<string, Resource> MElist;
		public static SDictionary<string, Resource> BGMlist;
		public static SDictionary<string, Resource> BGSlist;
		public static SDictionary<string, AnimatiOne> AnimatiOnes;
		
		
		/// <summary>
		/// Format for texture and font paths: {0} is the folder and {1} the file name, e.g.
		/// Pictures and Title give Graphics/Pictures/Title.
		/// </summary>
		public static string graphicPath = "Graphics/{0}/{1}";
		
		/// <summary>
		/// Audio names are split on either slash, so both path styles work in SE, ME, BGM and BGS.
		/// </summary>
		private static char[] audiofileSeparators = new char[] {'/', '\\'};
		
		/// <summary>
		/// Number of Step calls an entry may see: StepResourceDictionary removes it once its
		/// counter exceeds this value.
		/// </summary>
		private static int scenes_after_release = 1;
		
		/// <summary>
		/// Each texture path that TryLoadTexture failed to load, recorded once; MissingFilesFixed
		/// empties it.
		/// </summary>
		public static List<string> MissingFiles = new List<string>();
		/// <summary>
		/// Maps lowercased folder paths built with Path.Combine to the cache dictionaries, so
		/// ReleaseFile can find the cache for a folder name; filled in initialize.
		/// </summary>
		private static SDictionary<string, SDictionary<string, Resource>> Dictionaries;
		
		/// <summary>
		/// Once set by SoundLock, TryLoadSound and TryLoadSong return null without touching
		/// Content.
		/// </summary>
		private static bool soundLock;
		
		/// <summary>
		/// Bitmap cache.
		/// </summary>
		public static MyContentManager Content;
		
		public static GraphicsDevice Device;
		public static SpriteBatch SpriteBatch;
		
		/// <summary>
		/// Initialize Resource Dictionaries.
		/// </summary>
		public static void initialize(GameServices game, SpriteBatch sb)
		{
			SpriteBatch = sb;
			// Precondition: game.contentManager must be a MyContentManager, otherwise the as cast
			// leaves Content null, and every later load goes through Content.
			Content = game.contentManager as MyContentManager;
			Device = game.GraphicsDevice;
			
			// A 2x2 purple placeholder that TryLoadTexture returns for missing non-battler files;
			// Face compares against this exact instance to switch to its Missing face.
			TextureMissing = TextureFactory.MakeTexture(Device, 2, 2, "Cache.initialize");
			TextureMissing.SetData(new Color[]{Color.Purple,Color.Purple,Color.Purple,Color.Purple});
			
			AnimatiOnes = new SDictionary<string, AnimatiOne>();
			
			Faces = new SDictionary<string, Resource>();
			Characters = new SDictionary<string, Resource>();
			Systems = new SDictionary<string, Resource>();
			Pictures = new SDictionary<string, Resource>();
			Animations = new SDictionary<string, Resource>();
			Battlers = new SDictionary<string, Resource>();
			Parallaxes = new SDictionary<string, Resource>();
			Fonts = new SDictionary<string, Resource>();
			flashTextures = new SDictionary<string, Resource>();
			SElist = new SDictionary<string, Resource>();
			BGMlist = new SDictionary<string, Resource>();
			BGSlist = new SDictionary<string, Resource>();
			MElist = new SDictionary<string, Resource>();
			
			// Keys use the platform path separator and lowercase names, matching how ReleaseFile
			// lowercases its folder argument before lookup.
			Dictionaries = new SDictionary<string, SDictionary<string,Resource>>
			{
				{ Path.Combine("graphics","faces"), Faces }, { Path.Combine("graphics","characters"), Characters },
				{ Path.Combine("graphics","system"), Systems }, { Path.Combine("graphics","pictures"), Pictures },
				{ Path.Combine("graphics","animations"), Animations }, { Path.Combine("graphics","battlers"), Battlers },
				{ Path.Combine("graphics","parallaxes"), Parallaxes }, { Path.Combine("graphics","fonts"), Fonts },
				{ Path.Combine("graphics","flashtextures"), flashTextures },
				
				{ Path.Combine("audio","se"), SElist}, { Path.Combine("audio","bgm"), BGMlist },
				{ Path.Combine("audio","bgs"), BGSlist}, { Path.Combine("audio","me"), MElist }
		    };
			
			Content.Load<Texture2D>("Graphics/eve");
		}
		
		/// <summary>
		/// Retrieves a face texture.
		/// </summary>
		public static Texture2D Face(string filename)
		{
			Texture2D texture = LoadTextureResource("Faces", Faces, filename, 0);
			// TryLoadTexture hands back TextureMissing rather than null for absent files, so both
			// are checked before falling back to the Missing face image.
			if (texture == null || texture == TextureMissing)
			{
				texture = LoadTextureResource("Faces", Faces, "Missing", 0);
			}
			return texture;
		}
		
		/// <summary>
		/// Retrieves a walkgraphic texture or Actor1 Graphics.
		/// </summary>
		public static Texture2D Character(string filename, out bool flag)
		{
			flag = false;
			// '$' in names becomes '_' before lookup, so a name like $Hero reads the file _Hero.
			filename = filename.Replace('$','_');
			// The Actor1 names bypass the cache and return the render targets, which are null
			// until assigned.
			if (filename == "Actor1") return ActorGraphics;
			if (filename == "Actor1Small") return ActorWorldGraphics;
			
			Texture2D texture = LoadTextureResource("Characters", Characters, filename, 0);
			if (texture == null || texture == TextureMissing)
			{
				// A name not found under Characters is tried under Battlers; flag tells the caller
				// the texture came from there and is set whenever that lookup returns a non-null
				// texture.
				texture = LoadTextureResource("Battlers", Battlers, filename, 0);
				if (texture != null) flag = true;
			}
			return texture;
		}
		
		/// <summary>
		/// Retrieves a system texture.
		/// </summary>
		public static Texture2D System(string filename)
		{
			return LoadTextureResource("System", Systems, filename, 0);
		}
		
		/// <summary>
		/// Retrieves a picture texture.
		/// </summary>
		public static Texture2D Picture(string filename)
		{
			return LoadTextureResource("Pictures", Pictures, filename, 0);
		}
		
		/// <summary>
		/// Retrieves a battler texture or Actor1 graphics.
		/// </summary>
		public static Texture2D Battler(string filename, int hue)
		{
			filename = filename.Replace('$','_');
			if (filename == "Actor1" || filename == "Actor1Small") return ActorBattleGraphics;
			if (filename == "NetActor1") return NetBattleGraphics;
			// Names starting with Classes are read from the Characters folder, still with the
			// requested hue.
			if (filename.StartsWith("Classes"))
				return LoadTextureResource("Characters", Characters, filename, hue);
			return LoadTextureResource("Battlers", Battlers, filename, hue);
		}
		
		
		/// <summary>
		/// Retrieves a animation texture.
		/// </summary>
		public static Texture2D Animation(string filename, int hue)
		{
			if (filename == null || filename == "") return null;
			// Example: Fire with hue 30 loads Graphics/Animations/original/Fire and is cached as
			// original/Fire_30.
			if (FullScaleAnimations) filename = "original/" + filename;
			return LoadTextureResource("Animations", Animations, filename, hue);
		}
		
		/// <summary>
		/// Retrieves a parallax texture.
		/// </summary>
		public static Texture2D Parallax(string filename)
		{
			return LoadTextureResource("Parallaxes", Parallaxes, filename, 0);
		}
		
		/// <summary>
		/// Retrieves a font.
		/// </summary>
		public static SpriteFont Font(string filename)
		{
			SpriteFont font = LoadFontResource("Font", Fonts, filename);
			// A missing font leaves font null; the resulting exception is swallowed, so callers
			// get null. Otherwise characters the font lacks draw as a space instead of throwing.
			try
			{
			    font.DefaultCharacter = ' ';
			}
			catch { }
			return font;
		}
		
        internal static SoundEffect SE(string name)
        {
			// Precondition: name must split into at least three parts, the third being the file,
			// so Audio/SE/Cursor yields Cursor; any deeper parts are ignored.
			string[] parts = name.Split(audiofileSeparators);
			return LoadAudioResource("SE", SElist, parts[2]);
        }

        internal static Song ME(string name)
        {
            string[] parts = name.Split(audiofileSeparators);
            return LoadSongResource("ME", MElist, parts[2]);
        }

        internal static Song BGM(string name)
        {
            string[] parts = name.Split(audiofileSeparators);
            return LoadSongResource("BGM", BGMlist, parts[2]);
        }

        internal static SoundEffect BGS(string name)
        {
            string[] parts = name.Split(audiofileSeparators);
            return LoadAudioResource("BGS", BGSlist, parts[2]);
        }
        
        private static Song LoadSongResource(string dirname, SDictionary<string, Resource> resourceDic, string filename)
        {
            if (filename == null || filename == "") return null;

            string key = filename;
            Resource resource = null;

            // Song misses are cached even when TryLoadSong returned null, so a missing song is not
            // retried until its entry is cleared.
            if (!resourceDic.TryGetValue(key, out resource))
            {
                Song s = TryLoadSong("Audio/" + dirname + "/" + filename);
                resource = new Resource(filename, dirname, s);
                resourceDic.Add(key, resource);
            }

            return resource.GetAsSong();
        }

        private static SoundEffect LoadAudioResource(string dirname, SDictionary<string, Resource> resourceDic, string filename)
        {
            if (filename == null || filename == "") return null;

            string key = filename;
            Resource resource = null;
		    
		    if (!resourceDic.TryGetValue(key, out resource))
		    {
		        SoundEffect t = TryLoadSound("Audio/" + dirname + "/" + filename);
		        // A failed sound load is not cached, so the next request for the same name tries
		        // loading again.
		        if (t == null) return null;
		        t.Name = key;
		        resource = new Resource(filename, dirname, t);
		        resourceDic.Add(key, resource);
		    }
            return resource.GetAsSoundEffect();
        }
        
        private static SpriteFont LoadFontResource(string dirname, SDictionary<string, Resource> resourceDic, string filename)
        {
            if (filename == null || filename == "") return null;

            string key = filename;
            Resource resource = null;
		    
		    if (!resourceDic.TryGetValue(key, out resource))
		    {
		        SpriteFont t = TryLoad<SpriteFont>(string.Format(graphicPath, dirname, filename));
		        
		        resource = new Resource(filename, dirname, t);
		        resourceDic.Add(key, resource);
		    }
            return resource.GetAsFont();
        }
        
        private static Texture2D LoadTextureResource(string dirname, SDictionary<string, Resource> resourceDic, string filename, int hue)
		{
			if (filename == null || filename == "") return null;
			
			// Each hue is a separate entry: Slime at hue 0 and at hue 120 is stored as Slime_0 and
			// Slime_120.
			string key = filename + "_" + hue;
			Resource resource = null;
			
			// An entry whose texture has since been disposed is reloaded as if it were absent.
			if (!resourceDic.TryGetValue(key, out resource) || (resource.resource as Texture2D).IsDisposed)
			{
				Texture2D t = TryLoadTexture(string.Format(graphicPath, dirname, filename));
				if (t != null)
				{
					// Hue shifting yields a texture made here rather than by Content, which is why
					// StepResourceDictionary disposes hued entries itself.
					if (hue != 0) t = ImageTools.ModifyHue(hue, t);
					// The key becomes the texture's Name, which Flash later uses as its own cache
					// key.
					t.Name = key;
				}
				
				resource = new Resource(filename, dirname, t);
				resource.hue = hue;
				// The indexer replaces a disposed entry under the same key, where Add would throw
				// on the duplicate.
				resourceDic[key] = resource;
			}
			
			return resource.GetAsTexture();
		}
        
        /// <summary>
        /// Retrieves a map.
        /// </summary>
        public static RPG.Map Map(int _map_id)
        {
			RPG.Map map;
			// Ids below 1000 are files grouped by hundreds: 257 loads Maps/2/Map257 and 7 loads
			// Maps/0/Map007.
			if (_map_id < 1000)
			{
				string Name = String.Format("{0:000}", _map_id);
			    try 
			    {
			    	// Attempt to load standard map file
			        map = Content.Load_Binary<Map>("Maps", (_map_id / 100).ToString() + "/Map" + Name);
			    }
			    catch 
			    { 
			    	// File is likely corrupted.
			        map = null; 
			    }
			    // DigestParameters runs only on a loaded map; a failed load returns null to the
			    // caller.
			    if (map != null)
			    	map.DigestParameters();
			}
			else if (_map_id == 1000) {
				// String Editor
			    map = new Map(16, 512);
			}
			else 
			{
				// Mapping for Create Map extension.
				map = new Map(_map_id - 1000);
			}

			return map;
        }

        /// <summary>
        /// Dirty method to create a flash texture.
        /// </summary>
        public static Texture2D Flash(Texture2D intex)
        {
            // Textures without a Name get a fresh, uncached flash texture on every call; named
            // ones are cached by that Name, e.g. Slime_0 as set by LoadTextureResource.
            if (intex.Name == null || intex.Name == "") return newFlashTexture(intex);

            if (!flashTextures.ContainsKey(intex.Name))
            {
                flashTextures.Add(intex.Name, new Resource(intex.Name, "Flashes", newFlashTexture(intex)));
            }
            return flashTextures[intex.Name].GetAsTexture();
        }

		private static Texture2D newFlashTexture(Texture2D intex)
		{
			Texture2D texture = TextureFactory.MakeTexture(Device, intex.Width, intex.Height, intex.Tag + ".Cache.newFlashTexture");
			Color[] colors = new Color[intex.Width * intex.Height];
			intex.GetData(colors);
			for (int i = 0; i < colors.Length; i++)
			{
				// Pixels with alpha above 100 turn white with their alpha kept, e.g.
				// (10,20,30,200) becomes (255,255,255,200); fainter pixels are copied unchanged.
				if (colors[i].A > 100)
				{
					colors[i].R = 255;
					colors[i].G = 255;
					colors[i].B = 255;
				}
			}
			texture.SetData(colors);
			return texture;
		}

        /* This method increments all counters in the respective
         * dictionaries / hash tables. The entires which are above
         * the SCENES_AFTER_RELEASE scene before are removed. */
		public static void Step()
		{
			// Systems and Fonts are not aged here; Systems has ClearSystem for that.
			StepResourceDictionary(Faces);
			StepResourceDictionary(Characters);
			StepResourceDictionary(Pictures);
			StepResourceDictionary(Animations);
			StepResourceDictionary(Battlers);
			StepResourceDictionary(Parallaxes);
			StepResourceDictionary(flashTextures);
			StepResourceDictionary(SElist);
			StepResourceDictionary(BGMlist);
			StepResourceDictionary(BGSlist);
			StepResourceDictionary(MElist);
		}

        /* This method increments all counters in the audio hash tables.
         * The entires which are above the SCENES_AFTER_RELEASE scene
         * before are removed. */
		public static void ClearAudio()
		{
			// Same aging as Clear but limited to the four audio dictionaries.
			ClearResourceDictionary(SElist);
			ClearResourceDictionary(BGMlist);
			ClearResourceDictionary(BGSlist);
			ClearResourceDictionary(MElist);
		}

        private static void StepResourceDictionary(Dictionary<string, Resource> d)
        {
            // Keys are copied first because removing from a dictionary while enumerating its Keys
            // throws.
            string[] keys = d.Keys.ToArray();

            foreach (string key in keys)
            {
                Resource resource = d[key];
		        
     	        resource.IncreaseCounter();
		        // With scenes_after_release at 1, an entry is removed on the Step that raises its
		        // counter to 2 or more.
		        if (resource.Counter > scenes_after_release)
                {
			        d.Remove(key);
			        // Hue-shifted and flash textures are made here, not by the content manager.
			        if (resource.hue != 0 || d == flashTextures)
				        resource.Dispose();
		        }
            }
        }
        
	    /* This method increments all counters in the respective
	     * dictionaries / hash tables. The entires which are above
	     * the SCENES_AFTER_RELEASE scene before are removed. */
		public static void Clear()
		{
			// Unlike Step, leaves flashTextures out, and ClearResourceDictionary never disposes,
			// so removed entries only leave the cache.
			ClearResourceDictionary(Faces);
			ClearResourceDictionary(Characters);
			ClearResourceDictionary(Pictures);
			ClearResourceDictionary(Animations);
			ClearResourceDictionary(Battlers);
			ClearResourceDictionary(Parallaxes);
			ClearResourceDictionary(SElist);
			ClearResourceDictionary(BGMlist);
			ClearResourceDictionary(BGSlist);
			ClearResourceDictionary(MElist);
		}

		/// <summary>
		/// Often if API calls fail it's a cache error.
		/// Yet clearing systems makes menus drop frames.
		/// </summary>
		public static void ClearSystem()
		{
			if (Systems != null)
				ClearResourceDictionary(Systems);
		}

		private static void ClearResourceDictionary(Dictionary<string, Resource> d)
        {
            string[] keys = d.Keys.ToArray();

            foreach (string key in keys)
            {
                Resource resource = d[key];
		        
     	        resource.IncreaseCounter();
		        // Threshold is fixed at 1 here, independent of scenes_after_release.
		        if (resource.Counter > 1)
                {
			        d.Remove(key);
		        }
            }
        }
		
		/// <summary>
		/// Dev mode only setting.
		/// </summary>
		public static bool PrioritizeLocalContent
		{
			// Forwards to Content, so it works only after initialize.
			get { return Content.PrioritizeLocalContent; }
			set { Content.PrioritizeLocalContent = value; }
		}

		public static void MissingFilesFixed()
		{
			MissingFiles.Clear();
		}
		
		/// <summary>
		/// A wrapper to avoid game crashes regarding missing bitmaps.
		/// <param name="path">Should be in the format of: /Graphics/Battlers/Actor1</param>
		/// </summary>
		public static Texture2D TryLoadTexture(string path)
		{
			try
			{
			return Content.Load<Texture2D>(path);
			}
			catch (Exception e)
			{
				// Each failing path is listed once, and the exception is passed to InsightsPool
				// with a message naming the path.
				if (!MissingFiles.Contains(path)) MissingFiles.Add(path);
				
				string message = string.Format("++   Texture {0} is missing", path);
				
				InsightsPool.InsightsMessage insight = InsightsPool.AddMessage(e);
				insight.Parameters["Message"] = message;
				
				// Missing battlers fall back to Scheletro_01; the check on that name stops the
				// retry from recursing when it is itself missing. Every other path gets
				// TextureMissing.
				if (path.StartsWith("Graphics/Battlers") && !path.StartsWith("Graphics/Battlers/Scheletro_01"))
					return TryLoadTexture("Graphics/Battlers/Scheletro_01");
				else
					return TextureMissing;
			}
		}
		private static T TryLoad<T>(string path)
		{
			try
			{
				return Content.Load<T>(path);
			}
			catch 
			{
				// Any load failure gives default(T), which is null for the reference types used
				// here.
				return default(T);
			}			
		}

		public static LocalDictionary LoadDictionary(string name)
		{
			return Content.Load_Binary<LocalDictionary>("", name);
		}
		public static LocalDictionary LoadDictionary(string name, string fallback_file)
		{
			try
			{
				return Content.Load_Binary<LocalDictionary>("", name);
			}
			catch
			{
				// If the first file fails, the fallback is loaded; an exception from the fallback
				// reaches the caller.
				return Content.Load_Binary<LocalDictionary>("", fallback_file);
			}
		}

		private static SoundEffect TryLoadSound(string path)
        {
            if (soundLock) return null;
			try
			{
			    return Content.Load<SoundEffect> (path);
			}
			catch (Exception)
			{
                // On failure a file named missing in the same directory is tried, e.g.
                // Audio/SE/Cursor falls back to missing in Audio/SE; null if that fails too.
                string dir = Path.GetDirectoryName(path);
                string missing = Path.Combine(dir, "missing");
                try
                {
                    return Content.Load<SoundEffect> (missing);
                }
                catch
                {
				    return null;
                }
			}
        }

        private static Song TryLoadSong(string path)
        {
            if (soundLock) return null;
            try
            {
                return Content.LoadSong(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Nothing in this class clears soundLock, so after this call only sounds and songs already
        /// cached are returned.
        /// </summary>
        internal static void SoundLock()
        {
            soundLock = true;
        }

        /// <summary>
        /// All Animations and Battlers.
        /// </summary>
        public static void ClearBattle()
        {
            // Ages Animations and Battlers only, with the threshold of 1 used by
            // ClearResourceDictionary.
            ClearResourceDictionary(Animations);
            ClearResourceDictionary(Battlers);
        }

        public static void ReleaseSystem(string filename)
        {
        	// Path.Combine builds the same key Dictionaries uses for the system folder.
        	ReleaseFile(Path.Combine("graphics","system"), filename);
        }

        public static void ReleaseFile(string folder, string filename)
        {
            Resource k = null;
            SDictionary<string, Resource> d = null;
            // Graphics folders key entries by name plus hue, so every hue variant is released; the
            // hue-0 entry must exist for any of them to be found.
            if (folder.StartsWith("Graphics", StringComparison.OrdinalIgnoreCase))
            {
                if (Dictionaries.TryGetValue(folder.ToLowerInvariant(), out d) && d.TryGetValue(filename + "_0", out k))
                {
                    // Matches filename_ followed by a hue only: for Slime, Slime_0 and Slime_120
                    // match, but Slime_Big_0 does not because its last underscore lies past the
                    // name.
                    foreach (string key in d.Keys.ToArray().Where(Key => Key.StartsWith(filename + "_") && Key.LastIndexOf('_') == filename.Length))
                    {
                        k = d[key];
                        d.Remove(key);
                        k.Dispose();
                    }
                }
            }
            else if (Dictionaries.TryGetValue(folder.ToLowerInvariant(), out d) && d.TryGetValue(filename, out k))
            {
                // Audio keys are the bare file name, with no hue suffix.
                d.Remove(filename);
                k.Dispose();
            }
        }
        
        
        public static void OnGameResumed()
        {
            // Passes each cached object to Content.ReloadAsset with its path; Systems is included
            // here although Step skips it, while flash textures and audio are not reloaded.
            ReloadDictionary(Faces, "Faces");
            ReloadDictionary(Characters, "Characters");
            ReloadDictionary(Pictures, "Pictures");
            ReloadDictionary(Systems, "System");
            ReloadDictionary(Animations, "Animations");
            ReloadDictionary(Battlers, "Battlers");
            ReloadDictionary(Parallaxes, "Parallaxes");
           
            // Font
            ReloadFDictionary(Fonts, "Font");
        }
        
        private static void ReloadFDictionary(Dictionary<string, Resource> Dic, string path)
        {
            foreach (string key in Dic.Keys)
            {
            	if (key == "")
            		continue;
                // Font keys are the bare file name, so the key itself forms the path.
                Content.ReloadAsset<SpriteFont>("Graphics/" + path + "/" + key, Dic[key].GetAsFont());
            }
        }
        private static void ReloadDictionary(Dictionary<string, Resource> Dic, string path)
        {
            foreach (string key in Dic.Keys)
            {
            	if (key == "")
            		continue;
                Resource obj = Dic[key];
                // Hue-shifted textures are skipped since no file holds them; filename is used
                // instead of the key because the key carries the _hue suffix.
                if (obj.hue == 0)
                {
                    Content.ReloadAsset<Texture2D>("Graphics/" + path + "/" + obj.filename, obj.GetAsTexture());
                }
            }
        }

        public static void MEMCLR()
        {
            // Unload disposes every loaded asset, so no entry may stay behind.
            Faces.Clear();
            Characters.Clear();
            Systems.Clear();
            Pictures.Clear();
            Animations.Clear();
            Battlers.Clear();
            Parallaxes.Clear();
            SElist.Clear();
            BGMlist.Clear();
            BGSlist.Clear();
            MElist.Clear();
            Fonts.Clear();
            Content.Unload();
        }

		public static void ClearActorGraphics()
		{
			// After this, Character and Battler return null for the Actor1 and NetActor1 names
			// until the render targets are assigned again.
			if (ActorGraphics != null) ActorGraphics.Dispose();
			if (ActorBattleGraphics != null) ActorBattleGraphics.Dispose();
			
			ActorBattleGraphics = null;
			ActorGraphics = null;
			NetBattleGraphics = null;
			
			Characters.Remove("Actor1");
			Battlers.Remove("Actor1");
		}
	}
}
