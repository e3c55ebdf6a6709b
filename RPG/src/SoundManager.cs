/*
 * Drives the game's music and sound channels. Background music and music effects share the single
 * MediaPlayer, while background sounds and sound effects run as SoundEffectInstance objects loaded
 * through Cache. The play, stop and fade methods set the current song or instance and a
 * per-channel volume. update must be called every frame: it advances fades, resumes music after a
 * music effect, stops and disposes released instances, and counts down the short repeat guard on
 * sound names. Each heard volume is the channel volume times its fade factor times the global
 * music or sound setting, reshaped by calc_exp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace RPG
{
	// SoundManager

	public class SoundManager
	{
		/// <summary>
		/// ME and BGM both play through MediaPlayer and share its volume. MediaPlayer_Now_Playing
		/// records which of them this class treats as the current player song, and that decides
		/// whether apply_me_volume_change may touch the shared volume.
		/// </summary>
		private Song ME;
		private Song BGM;
		private SoundEffectInstance SE;
		private SoundEffectInstance BGS;
		private Song MediaPlayer_Now_Playing;
		public BGS LastBGS;
		public BGM LastBGM;

		/// <summary>
		/// These flags are set by bgm_fade, bgs_fade and fade_ME. update clears one when its fade
		/// finishes or when its channel has nothing loaded, and the matching play call also clears
		/// it.
		/// </summary>
		public bool BGSfading = false;
		public bool BGMfading = false;
		public bool MEfading = false;

		/// <summary>
		/// Per-channel volumes are taken as the play call's volume argument divided by 100, so 80
		/// becomes 0.8.
		/// </summary>
		private float BGSvolume = 0f;
		private float BGMvolume = 0f;
		private float MEvolume = 0f;
		private float SEvolume = 0f;

		/// <summary>
		/// These hold the elapsed fade time and the total fade length for each channel, in the unit
		/// of the fade calls' time argument. update adds 16 per call and does not use dt.
		/// </summary>
		private float BGStime = 0f;
		private float BGMtime = 0f;
		private float MEtime = 0f;

		private float BGSfadeoff = 0f;
		private float BGMfadeoff = 0f;
		private float MEfadeoff = 0f;

		/// <summary>
		/// Fade multipliers are 1 at rest and step down toward 0 in multiples of 0.05 while a fade
		/// runs.
		/// </summary>
		private float bgm_fade_factor = 1;
		private float me_fade_factor = 1;
		private float bgs_fade_factor = 1;

		/// <summary>
		/// The global music level reads 0 while Preferences.IsMuted is set. The setter clamps the
		/// stored value to 0..1 and reapplies the music volume at once.
		/// </summary>
		private float musicVolume
		{
			get { 
				return Preferences.IsMuted ? 0 : _musicVolume;
			}
			set {
				_musicVolume = MathHelper.Min(MathHelper.Max(value,0f),1f);
				this.apply_bgm_volume_change();
			}
		}
		private float _musicVolume = 1;

		private float soundVolume
		{
			get { 
				return Preferences.IsMuted ? 0 : _soundVolume;
			}
			set
			{
				_soundVolume = MathHelper.Min(MathHelper.Max(value, 0f), 1f);
				apply_bgs_volume_change();
				apply_me_volume_change();
				apply_se_volume_change();
			}
		}
		private float _soundVolume = 1;

		/// <summary>
		/// This starts as true, so the first update with sound unmuted runs applyUnmuted and
		/// replays the last requested BGM and BGS.
		/// </summary>
		private bool last_muted = true;
		public SoundManager() {
			MediaPlayer.MediaStateChanged += new System.EventHandler<System.EventArgs>(MediaPlayer_MediaStateChanged);
		}

		void MediaPlayer_MediaStateChanged(object sender, EventArgs e) {
		}

		private void apply_bgm_volume_change()
		{
			var exp = calc_exp(BGMvolume * bgm_fade_factor * musicVolume);
			var final_volume = Math.Min(1f, Math.Max(0f, exp));
			// The write is skipped unless a BGM is loaded and the game controls the player.
			// Comparing first avoids rewriting a value that has not changed.
			if (BGM != null && MediaPlayer.GameHasControl && MediaPlayer.Volume != final_volume)
			{
				MediaPlayer.Volume = final_volume;
			}
		}

		private void apply_me_volume_change()
		{
			var exp = calc_exp(MEvolume * me_fade_factor * soundVolume);
			var final_volume = Math.Min(1f, Math.Max(0f, exp));

			// The shared player volume changes here only while ME is the song this class treats as
			// current, so an ME volume change does not override a playing BGM.
			if (MediaPlayer_Now_Playing != null && MediaPlayer_Now_Playing == ME)
				if (ME != null && MediaPlayer.GameHasControl && MediaPlayer.Volume != final_volume)
			{
				MediaPlayer.Volume = final_volume;
			}
		}

		private void apply_se_volume_change()
		{
			if (SE != null)
				SE.Volume = Math.Min(1f, Math.Max(0f, calc_exp(SEvolume * soundVolume)));
		}

		/// <summary>
		/// Maps a 0..1 level onto 2^((x*100-100)/20), then shifts and scales it. x=1 gives
		/// 0.97*1.03, about 0.999; x=0.5 gives about 0.151; x=0 gives about 0.0013. Low settings
		/// therefore fall off steeply, and callers clamp the result to 0..1.
		/// </summary>
		private float calc_exp(float x)
		{
			return (float)((Math.Pow(2, ((x * 100 - 100f) / 20f)) - 0.03) * (1.03));

		}

		private void apply_bgs_volume_change()
		{
			if (BGS != null)
			{
				var final_volume = Math.Min(1f, Math.Max(0f, calc_exp(BGSvolume * bgs_fade_factor * soundVolume)));
				BGS.Volume = final_volume;
			}
		}

		public void update(float dt)
		{

			// This acts only when the mute setting changes. Muting stops BGM and BGS, unmuting
			// replays them from the remembered requests, and both volumes are reapplied afterward.
			if (Preferences.IsMuted != last_muted)
			{
				if (Preferences.IsMuted)
				{
					applyMuted();
				}
				else
				{
					applyUnmuted();
				}

				apply_bgm_volume_change(); apply_bgs_volume_change();
				last_muted = Preferences.IsMuted;
			}

			if (BGSfading)
			{
				if (BGS != null)
				{
					// For bgs_fade(800), after 25 calls BGStime is 400, the lerp gives 0.5 and the
					// factor is 0.5. The ratio is not clamped here, so the instance is stopped,
					// disposed and dropped once rounding brings the factor to 0 or below.
					BGStime += 16;
					float current_volume = MathHelper.Lerp(1, 0,
						BGStime * 1f / BGSfadeoff);
					this.bgs_fade_factor = this.round(current_volume, .05f);
					apply_bgs_volume_change();
					if (this.bgs_fade_factor <= 0f)
					{
						BGS.Stop();
						BGSfading = false;
						if (!BGS.IsDisposed)
							BGS.Dispose();
						BGS = null;
					}
				}
				else
				{
					BGSfading = false;
					this.bgs_fade_factor = 1;
				}
			}

			if (BGMfading)
			{
				if (BGM != null)
				{
					BGMtime += 16;
					// Clamping the ratio at 1 holds the factor at 0 past the fade length. The
					// music stops once the factor rounds to 0.05 or less, which is within the last
					// 5 percent of the fade.
					float current_volume = MathHelper.Lerp(1,0, Math.Min(BGMtime * 1f / BGMfadeoff, 1f));
					this.bgm_fade_factor = round(current_volume, .05f);
					apply_bgm_volume_change();
					if (this.bgm_fade_factor <= .05f)
					{
						MediaPlayer.Stop();
						if (MediaPlayer_Now_Playing == BGM) MediaPlayer_Now_Playing = null;
						BGMfading = false;
						BGM = null;
					}
				}
				else
				{
					BGMfading = false;
					this.bgm_fade_factor = 1;
				}
			}

			if (MEfading)
			{
				if (ME != null)
				{
					// This uses the same stepping as the BGM fade. Stopping the player ends the
					// ME, which lets the meStoppingBGM step below resume a waiting BGM.
					MEtime += 16;
					float current_volume = MathHelper.Lerp(1, 0,
						Math.Min(MEtime * 1f / MEfadeoff, 1f));
					this.me_fade_factor = round(current_volume, .05f);
					apply_me_volume_change();
					if (me_fade_factor <= .05)
					{
						MediaPlayer.Stop();
						MEfading = false;
						ME = null;
					}
				}
				else
				{
					MEfading = false;
					this.me_fade_factor=1;
				}
			}

			// A BGS handed over by stop_BGS is stopped here if it is still playing. It is disposed
			// and released on a later update, once its state is no longer Playing.
			if (BGStoSTOP != null && !BGStoSTOP.IsDisposed)
			{
				if (BGStoSTOP.IsDisposed) BGStoSTOP = null;
				else if (BGStoSTOP.State == SoundState.Playing) BGStoSTOP.Stop();
				else
				{
					BGStoSTOP.Dispose(); BGStoSTOP = null;
				}
			}

			// An ME that started while a BGM was set leaves meStoppingBGM on. Once the player is
			// stopped or paused, the BGM restarts looping at its own volume. The flag is cleared
			// even when no BGM is left.
			if (meStoppingBGM && (MediaPlayer.State == MediaState.Stopped || MediaPlayer.State == MediaState.Paused))
			{
				if (BGM != null)
				{
					apply_bgm_volume_change();
					try
					{
						MediaPlayer.IsRepeating = true;
						MediaPlayer.Play(BGM);
						MediaPlayer_Now_Playing = BGM;
					}
					catch (Exception)
					{
					}
				}
				meStoppingBGM = false;
			}

			if (instance_list.Count > 0)
			{
				// instance_list holds weak references to created instances. Entries are dropped
				// when collected or disposed, and stopped or paused instances other than the
				// current SE, BGS and BGStoSTOP are disposed. Each i-- keeps the index on the
				// element that shifted into the removed slot.
				for (int i = 0; i < instance_list.Count; i++)
				{
					if (!instance_list[i].IsAlive)
					{
						instance_list.RemoveAt(i);
						i--; continue;
					}

					SoundEffectInstance item = (instance_list[i].Target as SoundEffectInstance);
					if (item.IsDisposed)
					{
						instance_list.RemoveAt(i);
						i--; continue;
					}
					if ((item != SE) && (item != BGS) && (item != BGStoSTOP) &&
						(item.State == SoundState.Paused || item.State == SoundState.Stopped))
					{
						item.Dispose();
						instance_list.RemoveAt(i);
						i--; continue;
					}
				}
			}

			if (recently_played_sounds.Count > 0)
			{
				// This counts down the repeat guard. A name is set to 10 when played, is
				// decremented on each update, and is removed on the update after it reaches 0, so
				// it stays blocked for 11 updates.
				for (int i = 0; i < recently_played_sounds.Count; i++)
				{
					var kvp = recently_played_sounds.ElementAtOrDefault(i);
					if (kvp.Value == 0)
					{
						recently_played_sounds.Remove(kvp.Key);
						i--;
					}
					else
						recently_played_sounds[kvp.Key]--;
				}
			}
		}

		/// <summary>
		/// Truncates to a multiple of the step: 0.37 with a step of 0.05 gives 7 * 0.05 = 0.35.
		/// </summary>
		private float round(float fade_factor_dense, float rounding)
		{
			return (int)(fade_factor_dense / rounding) * rounding;
		}

		//update ends

		Dictionary<String, int> recently_played_sounds = new Dictionary<string, int>();

		/// <summary>
		/// Plays an interface sound at the global sound level. It is skipped while muted, at zero
		/// volume, or while the name's repeat guard is active. Loaded effects are cached in
		/// system_sounds, including a null result, so a missing sound is not looked up again until
		/// ClearDictionaries.
		/// </summary>
		private void play_system_sound(string name)
		{
			if (Preferences.IsMuted || soundVolume == 0) return;

			SoundEffect effect = null;
			if (this.recently_played_sounds.Count > 0)
				if (this.recently_played_sounds.ContainsKey(name))
					return;
			if (!system_sounds.TryGetValue(name, out effect))
			{
				effect = Cache.SE(name);
				system_sounds.Add(name, effect);
			}
			if (effect == null)
			{
				return;
			}
			try
			{
				var i = effect.CreateInstance();
				i.Volume = (Math.Min(1f, Math.Max(0f, calc_exp(soundVolume))));
				i.Play();
				// The instance is not kept in SE, so update disposes it once it stops.
				instance_list.Add(new WeakReference(i));
				this.recently_played_sounds[name] = 10;
			}
			catch (Exception)
			{
			}

		}

		public void ClearDictionaries()
		{
			system_sounds.Clear();
		}

		public void play_cursor()
		{
			play_system_sound("Audio\\SE\\Cursor");
		}

		public void play_decision()
		{
			play_system_sound("Audio\\SE\\Decision1");
		}
		
		public void play_buzzer()
		{
			play_system_sound("Audio\\SE\\Buzzer1");
		}
		
		public void play_cancel()
		{
			play_system_sound("Audio\\SE\\Cancel");
		}
		
		public void play_use_item()
		{
			play_system_sound("Audio\\SE\\Item1");
		}

		public void play_save()
		{
			play_system_sound("Audio\\SE\\Save");
		}

		public void play_load()
		{
			play_system_sound("Audio\\SE\\Load");
		}
		
		public void play_actor_collapse()
		{
			play_system_sound("Audio\\SE\\Collapse2");
		}
		
		public void play_enemy_collapse()
		{
			play_system_sound("Audio\\SE\\Collapse1");
		}
		
		public void play_escape()
		{
			play_system_sound("Audio\\SE\\Run");
		}
	
		public void play_enemy_attack()
		{
			play_system_sound("Audio\\SE\\Attack2");
		}

		public void play_miss()
		{
			play_system_sound("Audio\\SE\\Miss");
		}

		public void play_evasion()
		{
			play_system_sound("Audio\\SE\\Evasion");
		}

		public void play_actor_damage()
		{
			play_system_sound("Audio\\SE\\Damage2");
		}
		
		public void play_enemy_damage()
		{
			play_system_sound("Audio\\SE\\Damage1");
		}

		public void play_recovery()
		{
			play_system_sound("Audio\\SE\\Recovery");
		}

		public void play_equip()
		{
			play_system_sound("Audio\\SE\\Equip");
		}
		
		public void play_battle_start()
		{
			play_system_sound("Audio\\SE\\Battle1");
		}

		public void play_use_skill()
		{
			play_system_sound("Audio\\SE\\Skill");
		}
		
		public void play_shop()
		{
			play_system_sound("Audio\\SE\\Shop");
		}
		
		public void play_critical()
		{
			play_system_sound("Audio\\SE\\Applause");
		}

		Dictionary<string, SoundEffect> system_sounds = new Dictionary<string, SoundEffect>(); 

		

		List<WeakReference> instance_list = new List<WeakReference>();

		/// <summary>
		/// Plays a scripted sound effect. A pitch of 100 is normal and 150 maps to 0.5; a volume of
		/// 80 maps to 0.8 before the global level and curve apply. The new instance replaces SE as
		/// the one that stop_SE and volume changes act on.
		/// </summary>
		public void play_SE(String name, int volume, int pitch)
		{
			if (Preferences.IsMuted || soundVolume == 0) return;

			if (name == "Audio/SE/Move")
				return;

			if (this.recently_played_sounds.ContainsKey(name))
				return;
			SoundEffect SS = Cache.SE(name);
			if (SS == null)
			{
				return;
			}
			SE = SS.CreateInstance();
			instance_list.Add(new WeakReference(SE));
			SE.Pitch = (pitch - 100f) / 100f;
			SEvolume = volume / 100f;
			apply_se_volume_change();
			try
			{
				SE.Play();
				this.recently_played_sounds[name] = 10;
			}
			catch (Exception)
			{
			}

		}

		private bool meStoppingBGM = false;

		// play_BGM  
		BGM bgm_for_unmute = new BGM(null, 0, 0);
		BGS bgs_for_unmute = new BGS(null, 0, 0);

		public void play_BGM(String name, int volume, int pitch)
		{
			// This is recorded before the mute check so that applyUnmuted can later start a track
			// requested while muted.
			bgm_for_unmute = new BGM(name, volume, pitch);
			if (Preferences.IsMuted || name == null || this.musicVolume == 0) return;

			Song Mu = Cache.BGM(name);
			if (Mu == null)
			{
				return;
			}
			// A playing BGM is stopped before the switch, unless the player is on the ME, which is
			// left to finish.
			if (BGM != null && MediaPlayer.State == MediaState.Playing && MediaPlayer.Queue.ActiveSong != this.ME)
			{
				MediaPlayer.Stop();
			}
			BGM = Mu;
			BGMfading = false;
			this.bgm_fade_factor=1;
			BGMvolume = volume / 100f;


			// While the ME is the active song, the new BGM is only stored, and update starts it
			// after the ME ends.
			if (MediaPlayer.Queue.ActiveSong == ME)
			{
				meStoppingBGM = true;
			}
			else
			{
				if (MediaPlayer.GameHasControl)
				{
					MediaPlayer.IsRepeating = true;
					try
					{
						MediaPlayer.Play(BGM);
						MediaPlayer_Now_Playing = BGM;
					}
					catch (Exception)
					{
					}
				}
				apply_bgm_volume_change();
			}
		}

		// play_BGS  
		public void play_BGS(String name, int volume, int pitch)
		{
			// This is recorded before the mute check so that applyUnmuted can restore the
			// background sound.
			bgs_for_unmute = new BGS(name, volume, pitch);
			if (Preferences.IsMuted || name == null || this.soundVolume == 0) return;

			SoundEffect SS = Cache.BGS(name);
			if (SS == null)
			{
				return;
			}
			// The previous BGS goes to stop_BGS unless it is already parked there as BGStoSTOP.
			if (BGS != null)
			{
				if (BGStoSTOP != BGS)
					stop_BGS();
			}
			BGS = SS.CreateInstance();
			instance_list.Add(new WeakReference(BGS));
			BGS.IsLooped = true;

			this.bgs_fade_factor =1;
			BGSfading = false;
			BGS.Pitch = (pitch - 100f) / 100f;
			BGSvolume = volume / 100f;

			apply_bgs_volume_change();

			try
			{
				BGS.Play();
			}
			catch (Exception)
			{
			}
		}
		// play_ME  
		public void play_ME(String name, int volume, int pitch)
		{
			// An ME is skipped entirely while muted, and unlike BGM and BGS it is not remembered
			// for unmuting.
			if (Preferences.IsMuted || this.soundVolume == 0) return;

			Song Mu = Cache.ME(name);
			if (Mu == null)
			{
				return;
			}
			ME = Mu;
			me_fade_factor=1;
			MEfading = false;
			MEvolume = volume / 100f;

			MediaPlayer_Now_Playing = ME;
			if (MediaPlayer.GameHasControl)
			{
				// The ME does not repeat, so the player reaches Stopped at its end and update can
				// resume the BGM.
				MediaPlayer.IsRepeating = false;
				try
				{
					MediaPlayer.Play(ME);
				}
				catch
				{
				}
			}

			if (BGM != null)
			{
				meStoppingBGM = true;
			}

			apply_me_volume_change();
		}
		// stop_ME  
		public void stop_ME()
		{
			if (ME != null && MediaPlayer.GameHasControl)
			{
				MediaPlayer.Stop();
				if (MediaPlayer_Now_Playing == ME) MediaPlayer_Now_Playing = null;
			}
		}
		// stop_SE
		public void stop_SE()
		{
			if (SE == null) return;
			SE.Stop(true);
		}
		// stop_BGM
		public void stop_BGM()
		{
			// While a BGM waits behind an ME, only the reference is cleared, so update does not
			// restart it. Otherwise the player is stopped only if the BGM is what it is playing.
			if (BGM == null) return;
			if (MediaPlayer.GameHasControl)
			{
				if (meStoppingBGM)
				{
					BGM = null;
				}
				else if (MediaPlayer_Now_Playing == BGM)
				{
					MediaPlayer.Stop();
					MediaPlayer_Now_Playing = null;
				}
			}
			BGM = null;
		}
		// stop_BGS  
		public void stop_BGS() { stop_BGS(false); }
		private SoundEffectInstance BGStoSTOP = null;
		/// <summary>
		/// The stopped instance is parked in BGStoSTOP so that update disposes it later. BGS is
		/// cleared in every case.
		/// </summary>
		public void stop_BGS(bool immeditate)
		{
			if (BGS != null)
			{
				if (!BGS.IsDisposed)
				{
					BGS.Stop(immeditate);
					BGStoSTOP = BGS;
				}
				BGS = null;
			}
		}
		// bgm_fade
		public void bgm_fade(int time)
		{
			// Calling this again restarts the count from 0, so the fade begins anew from near full
			// volume.
			BGMfadeoff = time;
			BGMtime = 0;
			BGMfading = true;
		}
		// bgm_pause  
		public void bgm_pause()
		{
			if (BGM != null && MediaPlayer.GameHasControl)
			{
				MediaPlayer.Pause();
			}
		}
		// bgm_unpause  
		public void bgm_unpause()
		{
			if (BGM != null && MediaPlayer.GameHasControl)
			{
				MediaPlayer.Resume();
			}
		}
		// bgs_fade
		public void bgs_fade(int time)
		{
			BGSfadeoff = time;
			BGStime = 0;
			BGSfading = true;
		}
		// bgs_pause  
		public void bgs_pause()
		{
			if (BGS != null)
			{
				BGS.Pause();
			}
		}
		// bgs_unpause  
		public void bgs_unpause()
		{
			if (BGS != null && !BGS.IsDisposed)
			{
				BGS.Resume();
			}
		}

		public void stop_BGM(string p) {
			stop_BGM();
		}

		public void stop_ME(string p) {
			stop_ME();
		}

		public void fade_ME(int time)
		{
			MEfadeoff = time;
			MEtime = 0;
			MEfading = true;
		}
		   
		public void ClearLastBGS()
		{
			LastBGS = null;
		}

		public void ClearLastBGM()
		{
			LastBGM = null;
		}

		/// <summary>
		/// Integer 0..100 view of musicVolume. Setting 150 clamps to 1 and reads back as 100, and
		/// the value reads 0 while muted.
		/// </summary>
		public int MusicVolume_100
		{
			get
			{
				return (int)(this.musicVolume * 100);
			}
			set
			{
				this.musicVolume = value / 100.0f;
			}
		}

		public int SoundVolume_100
		{
			get
			{
				return (int)(this.soundVolume * 100);
			}
			set
			{
				this.soundVolume = value / 100.0f;
			}
		}

		public void CheckResume()
		{
		}


		public void OnGameDeActivated()
		{
		}

		public void OnGameActivated()
		{
		}

		/// <summary>
		/// Replays the remembered requests. A null name, as before any play call, makes play_BGM
		/// and play_BGS return early.
		/// </summary>
		private void applyUnmuted() {
			play_BGM(bgm_for_unmute.name, bgm_for_unmute.volume, bgm_for_unmute.pitch);
			play_BGS(bgs_for_unmute.name, bgs_for_unmute.volume, bgs_for_unmute.pitch);
		}
		/// <summary>
		/// The remembered requests are kept here so that unmuting can restore them.
		/// </summary>
		private void applyMuted() {
			stop_BGM(); stop_BGS();
		}

	}
}
