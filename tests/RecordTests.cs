/*
 * These tests round-trip the binary record types. Make and Fill use reflection to give every
 * public field a distinct value from the shared counter, and Write captures what binary_write
 * emits. A fresh instance then reads those bytes and is written again, and the test requires
 * identical bytes and a fully consumed stream. GameDataTests reuses these helpers together with a
 * Reader that turns writer callbacks into a rewound stream. It checks record arrays, clones,
 * text-row parsing, event parameter digests, item scopes, battle clip expansion, and saved
 * preferences and device settings. Tests reset counter before building a record, so the values
 * they produce are predictable.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Common;
using RPG;
using Xunit;

namespace Tests
{
	public class RecordTests
	{
		/// <summary>
		/// This returns every byte binary_write put into the memory stream, and it is used both for
		/// the original record and for the one read back.
		/// </summary>
		internal static byte[] Write(IBinarizable record)
		{
			var ms = new MemoryStream();
			record.binary_write(new BinaryWriter(ms));
			return ms.ToArray();
		}

		static T Read<T>(byte[] bytes) where T : IBinarizable, new()
		{
			var record = new T();
			record.binary_read(new BinaryReader(new MemoryStream(bytes)));
			return record;
		}

		/// <summary>
		/// The counter is incremented on every Make call, nested ones included. Starting from 0, a
		/// record with an int field and then a string field gets 1 and "s2".
		/// </summary>
		internal static int counter;

		/// <summary>Gives every public field a distinct value, so that a field read into the wrong place shows.</summary>
		static object Fill(object record, int depth)
		{
			// Only public instance fields are filled. Readonly and constant fields are skipped,
			// and a null from Make leaves the field at its default value.
			foreach (var field in record.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
			{
				if (field.IsInitOnly || field.IsLiteral)
					continue;
				var value = Make(field.FieldType, depth);
				if (value != null)
					field.SetValue(record, value);
			}
			return record;
		}

		internal static object Make(Type type, int depth)
		{
			counter++;
			if (type == typeof(int)) return counter;
			// Shifting left by 33 sets bits outside the low 32, so a long read as an int shows up.
			// For example, counter 3 gives 25769803776.
			if (type == typeof(long)) return (long)counter << 33;
			if (type == typeof(short)) return (short)counter;
			if (type == typeof(byte)) return (byte)counter;
			// Values ending in .5 and .25 are exact in binary, so a wrong float or double width
			// changes the bytes instead of being rounded away.
			if (type == typeof(float)) return counter + 0.5f;
			if (type == typeof(double)) return counter + 0.25;
			if (type == typeof(bool)) return counter % 2 == 0;
			if (type == typeof(string)) return "s" + counter;
			// Enum values are chosen by cycling through the declared values: counter 5 on an enum
			// with 3 values picks index 2.
			if (type.IsEnum) return Enum.GetValues(type).GetValue(counter % Enum.GetValues(type).Length);
			if (type == typeof(Table)) return new Table(2, 1) { data = new[] { counter, -counter } };
			if (type == typeof(ShortTable)) return ShortTable.GenerateSerial(2, 1);
			// deep down, collections are left empty
			int count = depth > 2 ? 0 : 2;
			if (type.IsArray && type.GetArrayRank() == 1)
			{
				var array = Array.CreateInstance(type.GetElementType(), count);
				for (int i = 0; i < count; i++)
					array.SetValue(Make(type.GetElementType(), depth + 1), i);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
			{
				var list = (System.Collections.IList)Activator.CreateInstance(type);
				for (int i = 0; i < count; i++)
					list.Add(Make(type.GetGenericArguments()[0], depth + 1));
				return list;
			}
			// Only RPG classes with a parameterless constructor are built recursively, and only
			// while depth stays below 5. Any other type gives null, which Fill skips.
			if (depth < 5 && type.IsClass && type.Namespace == "RPG" && type.GetConstructor(Type.EmptyTypes) != null)
				return Fill(Activator.CreateInstance(type), depth + 1);
			return null;
		}

		[Fact]
		public void EveryRecordReadsBackWhatItWrote()
		{
			var failures = "";
			// The loop covers each concrete IBinarizable type with a parameterless constructor in
			// the assembly that defines Cache.
			foreach (var type in typeof(Cache).Assembly.GetTypes().Where(t => typeof(IBinarizable).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
			{
				try
				{
					// each record counts from zero: an Enemy id above 999 is a marker in its format
					counter = 0;
					// Make returns null for a type outside its cases, such as one outside the RPG
					// namespace, and the instance is then filled directly.
					var record = (IBinarizable)(Make(type, 0) ?? Fill(Activator.CreateInstance(type), 0));
					var bytes = Write(record);
					var back = (IBinarizable)Activator.CreateInstance(type);
					var reader = new BinaryReader(new MemoryStream(bytes));
					back.binary_read(reader);
					// The position check catches a read that stops before the end of the data. The
					// second write catches a field that was read into the wrong place.
					if (reader.BaseStream.Position != bytes.Length || !Write(back).SequenceEqual(bytes))
						failures += type.Name + " differs; ";
				}
				catch (Exception e)
				{
					// Failures are collected, not thrown, so one run names every failing type
					// together with the first line of its stack trace.
					failures += type.Name + ": " + e.GetType().Name + " " + e.StackTrace.Split('\n')[0] + "; ";
				}
			}
			Assert.Equal("", failures);
		}

		[Fact]
		public void RecordsFromTheParameterlessConstructorAreWritten()
		{
			// Records left at their constructor defaults, with nothing filled in, must also write,
			// read and write back to the same bytes.
			foreach (var record in new IBinarizable[] { new TallaLor.RPG.System(), new Animation(), new Enemy(), new Perk(), new Skill() })
			{
				var bytes = Write(record);
				var back = (IBinarizable)Activator.CreateInstance(record.GetType());
				back.binary_read(new BinaryReader(new MemoryStream(bytes)));
				Assert.Equal(bytes, Write(back));
			}
		}
	}
}

namespace Tests
{
	public class GameDataTests
	{
		static BinaryReader Reader(Action<BinaryWriter> write)
		{
			var ms = new MemoryStream();
			write(new BinaryWriter(ms));
			// The stream is rewound so the reader starts at the first byte that was written.
			ms.Position = 0;
			return new BinaryReader(ms);
		}

		[Fact]
		public void ArraysClonesAndTextFormsOfRecords()
		{
			var actors = Actor.LoadArray(Reader(w => { w.Write(2); new Actor { id = 1, name = "Ann" }.binary_write(w); new Actor { id = 2, name = "Bob" }.binary_write(w); }));
			Assert.Equal(new[] { "Ann", "Bob" }, actors.Select(a => a.name));
			// After the count, each entry starts with a bool: false gives a null slot and true is
			// followed by the record. The first string given to a BattleClip is its name and the
			// rest are its modules.
			var clips = BattleClip.LoadArray(Reader(w => { w.Write(2); w.Write(false); w.Write(true); new BattleClip(new[] { "Hit", "a", "b" }).binary_write(w); }));
			Assert.Null(clips[0]);
			Assert.Equal(new[] { "a", "b" }, clips[1].modules);

			RecordTests.counter = 0;
			var enemy = (Enemy)RecordTests.Make(typeof(Enemy), 0);
			enemy.name = "Slime";
			// The clone writes the same bytes as the original but is a separate object, so
			// renaming it leaves the original's name alone.
			var copy = enemy.binary_clone();
			Assert.Equal(RecordTests.Write(enemy), RecordTests.Write(copy));
			copy.name = "Other";
			Assert.Equal("Slime", enemy.name);

			// Per the asserts, empty entries in "1;;2" are dropped, and in "3;-5;0" the negative 5
			// goes to the minus set as 5 while 3 and 0 go to the plus set.
			var rank = new SkillRank(new Queue<string>(new[] { "1", "2", "90", "3", "4", "5", "6", "100", "1;;2", "3;-5;0", "" }));
			Assert.Equal(new[] { 1, 2 }, rank.element_set);
			Assert.Equal(new[] { 3, 0 }, rank.plus_state_set);
			Assert.Equal(new[] { 5 }, rank.minus_state_set);
			Assert.Equal(new[] { 5 }, new SkillRank(Reader(rank.binary_write)).minus_state_set);
			// A row entry that is not a number throws FormatException.
			Assert.Throws<FormatException>(() => new SkillRank(new Queue<string>(new[] { "x" })));

			var text = new[] { "hit1", "weaponattack", "30", "60", "hero", "target", "1", "2", "3", "4", "5", "6", "0", "90", "7", "1.5", "2", "10", "20" };
			var ev = new AnimationEvent(text);
			Assert.Equal(EventType.WeaponAttack, ev.type);
			Assert.Equal(RelativeTo.Target, ev.endPosRelativeTo);
			Assert.Equal(0.5f, ev.startTime);
			Assert.Equal(1.5f, ev.endTime);
			Assert.Equal(new[] { 10, 20 }, ev.zoom);
			// a copy keeps its key; rows read '.' as the decimal point and a Dist writes it, whatever the culture
			Assert.Equal(RecordTests.Write(ev), RecordTests.Write(new AnimationEvent(ev)));
			var culture = System.Globalization.CultureInfo.CurrentCulture;
			// The Italian culture uses a comma as its decimal separator, so these asserts show
			// that parsing and printing use '.' regardless of the current culture.
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("it-IT");
			try
			{
				Assert.Equal(1.5f, new AnimationEvent(text).damageMultiplier);
				// A Dist prints its range as value minus spread to value plus spread: 3 with 1.5
				// gives "1.5-4.5".
				Assert.Equal("1.5-4.5", new Dist(3, 1.5f).ToString());
				Assert.Equal(2.5f, Dist.Parse(new Dist(2.5f, 0).ToString()).value);
			}
			finally
			{
				System.Globalization.CultureInfo.CurrentCulture = culture;
			}
			text[1] = "dance";
			// An event type name that matches no EventType throws ArgumentException.
			Assert.Throws<ArgumentException>(() => new AnimationEvent(text));

			// a normal draw whose first uniform number is 0 stays finite
			var random = Dist.rangen;
			Dist.rangen = new ZeroRandom();
			try
			{
				// With every uniform draw fixed at 0, the normal draw is expected to return its
				// mean of 5.
				Assert.Equal(5f, new Dist(5, 1, Dist.DistributionType.normal).generate());
			}
			finally
			{
				Dist.rangen = random;
			}
		}

		class ZeroRandom : Random
		{
			public override double NextDouble() { return 0; }
		}

		[Fact]
		public void EventParametersDigestAndReverse()
		{
			var command = new EventCommand { parameters = new object[] { 5, 7L, "text", new[] { "a", "b" }, 9 } };
			// ReverseDigest records one type code per parameter, in order, into types. After
			// reading, DigestParameters rebuilds the same objects from those codes.
			command.ReverseDigest();
			Assert.Equal(new[] { (int)ParameterType.ints, (int)ParameterType.int64s, (int)ParameterType.strings, (int)ParameterType.arrays, (int)ParameterType.ints }, command.types);
			var read = new EventCommand(Reader(command.binary_write));
			read.DigestParameters();
			Assert.Equal(command.parameters, read.parameters);
			// every kind that DigestParameters gives back is turned back, a move route with its own commands
			var tone = new MyTone(10, 20, 30, 40);
			var moveRoute = new MoveRoute { list = new[] { new MoveCommand { code = 2, parameters = new object[] { 4, "up" } } } };
			command.parameters = new object[] { true, new SE(), new BGM("song", 90, 100), new BGS("rain", 70, 100), new ME(), new MyColor(), tone, moveRoute };
			command.ReverseDigest();
			read = new EventCommand(Reader(command.binary_write));
			read.DigestParameters();
			Assert.Equal(new[] { typeof(bool), typeof(SE), typeof(BGM), typeof(BGS), typeof(ME), typeof(MyColor), typeof(MyTone), typeof(MoveRoute) }, read.parameters.Select(p => p.GetType()));
			Assert.Equal(tone, read.parameters[6]);
			// MyTone compares and hashes by value, so an equal new instance is found in the set.
			Assert.True(new HashSet<MyTone> { tone }.Contains(new MyTone(10, 20, 30, 40)));
			Assert.Equal(new object[] { 4, "up" }, ((MoveRoute)read.parameters[7]).list[0].parameters);
			command.parameters = new object[] { 1.5 };
			// A double matches no parameter kind, so ReverseDigest throws NotSupportedException.
			Assert.Throws<NotSupportedException>(() => command.ReverseDigest());

			var route = new MoveRoute();
			route.ReverseDigest();
			route.list[0].ints.Add(3);
			route.list[0].strings.Add("walk");
			// The types order decides the order of the rebuilt parameters: a strings code and then
			// an ints code give "walk" then 3, even though the number was added first.
			route.list[0].types = new[] { (int)ParameterType.strings, (int)ParameterType.ints };
			var readRoute = new MoveRoute(Reader(route.binary_write));
			readRoute.DigestParameters();
			Assert.Equal(new object[] { "walk", 3 }, readRoute.list[0].parameters);

			// a map read from a stream and written back keeps its events
			var ev = new Event { id = 4 };
			ev.ReverseDigest();
			var map = new Map(3, 2) { bgm = new BGM("", 100, 100), bgs = new BGS("", 100, 100) };
			map.events.Add(4, ev);
			// The map goes through two full write and read cycles and still keeps its event under
			// key 4.
			var again = new Map(Reader(new Map(Reader(map.binary_write)).binary_write));
			again.DigestParameters();
			Assert.Equal(new[] { 4 }, again.events.Keys);
		}

		[Fact]
		public void ItemScopesDecideTheTargets()
		{
			var item = new Item { scope = 3 };
			// Scope 3 targets one opponent, needs a selection and is dual, while scopes 11, 17 and
			// 10 cover the user, friends and summons, and dead friends.
			Assert.True(item.for_opponent && item.for_one && item.dual && item.need_selection);
			Assert.False(item.for_friend);
			item.scope = 11;
			Assert.True(item.for_user && item.for_friend && item.for_one);
			item.scope = 17;
			Assert.True(item.for_friend && item.for_friend_summon && item.for_all_summons);
			Assert.False(item.for_one);
			item.scope = 10;
			Assert.True(item.for_dead_friend);
		}

		[Fact]
		public void BattleAnimationsExpandNestedClipsWithParameters()
		{
			var move = Animations.NewMove(0, 10, Microsoft.Xna.Framework.Vector3.Zero, Microsoft.Xna.Framework.Vector3.One);
			move.keyname = "step";
			var shake = Animations.NewShake(0, 5, 2, 1);
			shake.keyname = "shake";
			// A null entry in the event array is accepted. Outer expands to its own shake, then
			// Inner's step and shake, and its trailing empty module adds no event.
			Animations.init(new[] { move, shake, null }, new[] { new BattleClip(new[] { "Inner", "step", "shake" }), new BattleClip(new[] { "Outer", "shake", "Inner", "" }) });
			var animation = Animations.Parse("Outer(3;5)");
			Assert.Equal(new[] { EventType.Shake, EventType.Move, EventType.Shake }, animation.events.Select(e => e.type));
			// Parsing copies each event, so the result never shares instances with the ones given
			// to init.
			Assert.NotSame(move, animation.events[1]);
			Assert.Equal(new[] { 3, 5 }, animation.parameters);
			// Clip arguments inside the parentheses may be separated by ';' or ','.
			Assert.Equal(new[] { 3, 5 }, Animations.Parse("Outer(3,5)").parameters);
			var at = new Microsoft.Xna.Framework.Vector3(3, 4, 0);
			Assert.Equal(new[] { at, at }, new[] { Animations.NewAnimation(0, 1, RelativeTo.Target, at, 0, 2).startPos, Animations.NewAnimation(0, 1, RelativeTo.Target, at, 0).startPos });
			Assert.Null(Animations.Parse("Inner").parameters);
			// An unknown clip name throws KeyNotFoundException, and a clip that names an unknown
			// event throws MissingMemberException.
			Assert.Throws<KeyNotFoundException>(() => Animations.Parse("Nothing"));
			Animations.init(new AnimationEvent[0], new[] { new BattleClip(new[] { "Broken", "missing" }) });
			Assert.Throws<MissingMemberException>(() => Animations.Parse("Broken"));
		}

		static void UseSaves()
		{
			// Each call points saves at a new empty temporary folder, so one test's files never
			// affect another's.
			Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", TempDir.Make());
			FileTools.Init("Prefs");
			Constants.FileAccessPermitted = true;
		}

		[Fact]
		public void PreferencesAreSavedLoadedAndClamped()
		{
			UseSaves();
			// Clearing the instance forces Load to read from disk. With no file it returns false
			// and leaves default key bindings in place.
			Preferences.instance = null;
			Assert.False(Preferences.Load());
			Assert.Equal(AccountPreferences.DefaultKKeys, Preferences.instance.KKeys);
			// Out-of-range scale values are clamped: 30 becomes 15 with an input scale of 1.5, and
			// an opacity setting of 1 is raised to 3.
			Preferences.inputScaleX = 30;
			Assert.Equal(15, Preferences.inputScaleX);
			Assert.Equal(1.5f, Preferences.instance.inputScale);
			Preferences.touchOpacityX = 1;
			Assert.Equal(3, Preferences.touchOpacityX);
			Assert.Equal(76, Preferences.instance.touchOpacity);
			Preferences.instance.favored_language = 2;
			Assert.Equal("ita", Preferences.active_language_string);
			Preferences.instance.set_new_key_controls(new Dictionary<string, Microsoft.Xna.Framework.Input.Keys>(AccountPreferences.DefaultKKeys) { ["ACCEPT"] = Microsoft.Xna.Framework.Input.Keys.Enter });
			Preferences.IsMuted = true;
			Preferences.username = "hero";
			Preferences.ignore_message("news", DateTime.Now.AddDays(1));
			Preferences.ignore_message("old", DateTime.Now.AddDays(-1));
			// Both option files exist without an explicit save, so the setters above write them.
			Assert.True(FileTools.Saves.FileExists("Options.rvdata"));
			Assert.True(FileTools.Saves.FileExists("Options_0.rvdata"));

			Preferences.instance = null;
			Assert.True(Preferences.Load());
			Assert.Equal(15, Preferences.inputScaleX);
			Assert.Equal(3, Preferences.touchOpacityX);
			Assert.True(Preferences.IsMuted);
			Assert.Equal("hero", Preferences.username);
			Assert.Equal("ita", Preferences.active_language_string);
			Assert.Equal(Microsoft.Xna.Framework.Input.Keys.Enter, Preferences.instance.KKeys["ACCEPT"]);
			// A message ignored until a date that has already passed is dropped on load, while a
			// future one stays ignored.
			Assert.True(Preferences.is_ignore_message("news"));
			Assert.False(Preferences.is_ignore_message("old"));
			Assert.False(Preferences.instance.broadcast_message_ignore.ContainsKey("old"));
			Preferences.instance.restore_key_controls();
			Assert.Equal(AccountPreferences.DefaultKKeys, Preferences.instance.KKeys);

			// a file cut off before the account is not taken as loaded: the defaults come back
			string options = FileTools.Saves.getWinPath("Options.rvdata");
			// The file is cut to its first 20 bytes. Load then reports failure and falls back to
			// the default keys instead of keeping partial data.
			File.WriteAllBytes(options, File.ReadAllBytes(options).Take(20).ToArray());
			Preferences.instance = null;
			Assert.False(Preferences.Load());
			Assert.Equal(AccountPreferences.DefaultKKeys, Preferences.instance.KKeys);
		}

		[Fact]
		public void DeviceSettingsAreSavedWithTheirFeaturesAndEndpoints()
		{
			UseSaves();
			Constants.reset();
			Constants.web_endpoints = new[] { "a.example", "b.example" };
			Constants.current_endpoint_index = 1;
			Constants.Lighting = true;
			Constants.MaxiTiles = false;
			// Save stores the endpoints, the chosen index and the feature flags, and Load restores
			// them over the values changed after saving.
			Constants.Save();
			Constants.web_endpoints = new string[0];
			Constants.Lighting = false;
			Constants.MaxiTiles = true;
			Constants.Load();
			Assert.Equal("b.example", Constants.current_endpoint);
			Assert.True(Constants.Lighting);
			Assert.False(Constants.MaxiTiles);
			// ToggleFeature also saves, because the Load that follows keeps Lighting off.
			Constants.ToggleFeature(Features.Lighting, false);
			Assert.False(Constants.Lighting);
			Constants.Lighting = true;
			Constants.Load();
			Assert.False(Constants.Lighting);
			// An index past the two saved endpoints yields "endpoint.example".
			Constants.current_endpoint_index = 5;
			Assert.Equal("endpoint.example", Constants.current_endpoint);
		}
	}
}
