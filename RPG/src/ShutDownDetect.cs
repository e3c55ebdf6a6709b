/*
 * Detects runs that ended without a clean exit by leaving a marker file in the saves folder for
 * the current phase. Entering a phase deletes the markers of the phase being left. At start-up,
 * the markers left over from earlier runs are counted per phase. RPGGame calls StartUp, then
 * LoadingCompleted, then Exiting, and every file step is skipped while file access is not
 * permitted.
 */
using System;
using System.Linq;

namespace RPG{
public static class ShutDownDetect
{
	static CrashPhase currentPhase;
	static CrashPhase lastPhase;
	public static Int32 failedStarts {
		get { return counters[(Int32)CrashPhase.Startup]; }
	}

	public static Int32 crashCount(CrashPhase phase) {
		return counters[(Int32) phase];
	}

	static Int32 crashCount() {
		return counters.Sum();
	}

	public static Boolean enabled {
		get { return Constants.FileAccessPermitted; }
	}

	public static void StartUp ()
	{
		if(!enabled) return;
		counters = new Int32[6];
		readCounters();
		StartPhase(CrashPhase.Startup);
	}

	static void readCounters() {
		if(!enabled) return;
		var iCrashPhases = new CrashPhase[] { CrashPhase.Startup, CrashPhase.GamePlay, CrashPhase.Sleep };
		foreach (var x in iCrashPhases) {
			try{
				// Counts consecutive markers from 00. With GamePlay_00 and GamePlay_01 present and
				// 02 missing, the count is 2. A gap in the numbering ends the count early.
				while(FileTools.Saves.FileExists(markerPath(x, counters[(Int32)x])))
					counters[(Int32)x]++;
			}catch{}
		}
	}

	public static void EmulateCrash(CrashPhase phase) {
		try { if(!enabled) return; CreateMarker(phase,counters[(Int32)phase]); }
		catch { }
		counters[(Int32) phase]++;
	}

	public static void LoadingCompleted () {
		StartPhase(CrashPhase.GamePlay);
	}

	public static bool RegularShutdown { get { return crashCount(CrashPhase.Startup) == 0; } }

	static Int32[] counters = new Int32[6];

	public static void Exiting()
	{
		// Exiting during Startup keeps its marker, so such a run counts as a failed start on the
		// next launch.
		if(currentPhase == CrashPhase.Startup) return;
		DeleteMarkers(currentPhase);
	}

	public static void Activating() { }

	public static void Deactivating() { }

	static void StartPhase(CrashPhase phase) {
		if(currentPhase == phase) return;
		lastPhase = currentPhase;
		// Clears every marker of the phase being left, including those from earlier runs. It then
		// creates a marker numbered by this phase's count, which is the first free number.
		if(lastPhase != CrashPhase.None) DeleteMarkers(lastPhase);
		currentPhase = phase;

		CreateMarker(phase,counters[(Int32) phase]);
	}


	/// <summary>
	/// Errors are reported to InsightsPool instead of thrown, so a failed marker only leaves that
	/// run uncounted.
	/// </summary>
	static void CreateMarker (CrashPhase phase, Int32 counter) {
		if(!enabled) return;
		try {
			FileTools.Saves.CreateFile(markerPath(phase, counter)).Dispose();
		}catch(Exception ex) {
			InsightsPool.AddMessage(new Exception("INFORMATION : Catched the inner exception from a method aimed at pinpointning the System.IO.DirectoryNotFoundException: Could not find a part of the path \"/sdcard/Data/Doom and Destiny Advanced/Saves/GamePlay_00.mrk\". error",ex));
		}
	}

	static string markerPath(CrashPhase phase, Int32 counter) {
		return string.Format ("{0}_{1:00}.mrk", phase, counter);
	}

	static void DeleteMarkers (CrashPhase phase)
	{
		if(!enabled) return;
		Int32 c = 0;
		try{
			while(FileTools.Saves.FileExists(markerPath(phase, c)) ) {
				FileTools.Saves.DeleteFile(markerPath (phase, c));
				c++;
			}
		}catch{}
	}
}
}
