/*
 * Runs named actions on a timer driven by frame updates. Scheduler.Update counts frames and, every
 * few frames, runs the earliest due ScheduledTask, keeping its list sorted by next_launch. Each
 * task sets its own next launch from its delay, period and retry interval, and marks itself
 * terminated when it has no period.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common
{
	public class ScheduledTask
	{
		private object persistent_state;
		public State state { get; private set; }
		public string name { get; private set; }

		public int delay_seconds { get; private set; }
		public int period_seconds { get; private set; }
		public int seconds_between_retry { get; private set; }
		public DateTime next_launch { get; private set; }

		private Func<object, bool> action;
		private bool _terminated = false;
		public bool terminated => _terminated;

		public ScheduledTask(string name, Action action, int start_delay_seconds, int period_seconds) : this(name, (object o) => { action(); return true; }, start_delay_seconds, period_seconds) { }

		public ScheduledTask(string name, Func<object, bool> action, int start_delay_seconds, int period_seconds) : this(name, action, start_delay_seconds, period_seconds, 0)
		{ }

		public ScheduledTask(string name, Func<object, bool> action, int start_delay_seconds, int period_seconds, int seconds_between_retry) {
			this.name = name;
			this.delay_seconds = start_delay_seconds;
			this.period_seconds = period_seconds;
			this.seconds_between_retry = seconds_between_retry;
			this.action = action;

			this.state = State.NotStarted;
			// MaxValue keeps an unstarted task from ever being due.
			next_launch = DateTime.MaxValue;
		}
		public void Start() {
			this.state = State.Started;
			next_launch = Time.systemClock.Now.UtcDateTime.AddSeconds(this.delay_seconds);
		}

		public void Execute() {
			var success = action(persistent_state);

			// Example with period 60 and retry 5: a failed run retries in 5 s and a successful one
			// runs again in 60 s. With retry 0 a failure is treated like a success, and with
			// period 0 the task terminates.
			if (!success && seconds_between_retry > 0) {
				state = State.Retrying;
				next_launch = Time.systemClock.Now.UtcDateTime.AddSeconds(seconds_between_retry);
			} else {
				state = State.Looping;
				if (period_seconds > 0) {
					next_launch = Time.systemClock.Now.UtcDateTime.AddSeconds(period_seconds);
				} else {
					_terminated = true;
				}
			}
		}

		public override string ToString() => string.Format("{0} {1} in {2} seconds", name, state, (next_launch - Time.systemClock.Now.UtcDateTime).TotalSeconds);

		public enum State { NotStarted, Started, Looping, Retrying, Stopped };

	}

	public class Scheduler
	{
		public bool paused { get; private set; }
		int frame = 0;
		int refresh_period_frames = 0;

		List<ScheduledTask> tasks = new List<ScheduledTask>();

		protected bool runlock;

		public Scheduler(int refresh_period_frames) {

			Time.Update();
			this.refresh_period_frames = refresh_period_frames;
			// The scheduler starts paused, so Start must be called before Update does anything.
			Pause();
		}

		public void Pause() { paused = true; }
		public void Start() { paused = false; }

		public void Update() {

			if (paused) return;

			frame++;
			// Refresh runs on every (refresh_period_frames + 1)th call, e.g. on the 31st call when
			// the period is 30.
			if (frame > refresh_period_frames) {
				frame = 0;
				Refresh();
			}
		}

		/// <summary>
		/// Relies on tasks being sorted. It drops terminated tasks at the head, stops if the head
		/// is not yet due, and otherwise executes just that one task before re-sorting, so at most
		/// one task runs per refresh.
		/// </summary>
		protected virtual void Refresh() {
			while (tasks.Count > 0) {
				var task = tasks[0];

				if (task.terminated) {
					tasks.RemoveAt(0);
					continue;
				}

				if (Time.systemClock.Now.UtcDateTime <= task.next_launch) break;

				task.Execute();

				if (task.terminated) tasks.RemoveAt(0);

				if (tasks.Count <= 1) break;
				// sort again
				Sort();
				return;
			}
		}

		public void Schedule(ScheduledTask task) {
			tasks.Add(task);
			task.Start();
			Sort();
		}
		void Sort() { tasks.Sort((a, b) => { return a.next_launch.CompareTo(b.next_launch); }); }

		public void Request(string operationName) {
			// Runs the first task with that name at once, regardless of its due time. If it
			// terminates, it stays listed until Refresh drops it from the head.
			var task = tasks.FirstOrDefault(t => { return t.name == operationName; });
			if (task != null) {
				task.Execute();
				Sort();
			}
		}
	}
}
