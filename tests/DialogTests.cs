/*
 * These tests swap the console for a thread-safe string buffer and a blocking reader. Dialog code
 * then prints its prompts into the buffer and waits until a test supplies an answer. Each test
 * starts the dialog on another task and polls the buffer with WaitForOutput until the expected
 * prompt appears. It then adds the answer that releases the dialog. The constructor installs the
 * swap and Dispose restores the original streams. The constructor also empties the static
 * UnhandledExceptionRaiser event through reflection, so a test's own handler sees exactly what the
 * exception support code rethrows.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Runtime;
using Common;
using Xunit;

namespace Tests
{
	/// <summary>Answers the console dialog line by line, waiting for each answer the test gives.</summary>
	class AnswerReader : TextReader
	{
		/// <summary>
		/// Take blocks until the test calls Add, so each ReadLine waits for the next answer, and
		/// answers are consumed in the order they were added.
		/// </summary>
		public readonly BlockingCollection<string> Answers = new BlockingCollection<string>();
		public override string ReadLine() { return Answers.Take(); }
	}

	public class DialogTests : IDisposable
	{
		readonly StringWriter output = new StringWriter();
		readonly AnswerReader input = new AnswerReader();
		readonly TextWriter oldOut = Console.Out;
		readonly TextReader oldIn = Console.In;

		public DialogTests()
		{
			// The writer is wrapped as synchronized because dialog tasks write from other threads
			// while the test reads output.ToString().
			Console.SetOut(TextWriter.Synchronized(output));
			Console.SetIn(input);
			ExceptionSupport.Activity = new Android.App.Activity();
			// handlers that an earlier game start subscribed would answer first
			typeof(AndroidEnvironment).GetField(nameof(AndroidEnvironment.UnhandledExceptionRaiser), BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		public void Dispose()
		{
			Console.SetOut(oldOut);
			Console.SetIn(oldIn);
		}

		void WaitForOutput(string text)
		{
			// This polls every 10 ms for at most 500 tries, about five seconds, and the Assert
			// afterwards fails with the whole buffer if the text never appeared.
			for (int i = 0; i < 500 && !output.ToString().Contains(text); i++)
				Thread.Sleep(10);
			Assert.Contains(text, output.ToString());
		}

		[Fact]
		public async Task DialogReturnsTheClickedButtonAndRefusesASecondOne()
		{
			var dialog = new Show_Dialog(ExceptionSupport.Activity);
			var first = Task.Run(() => dialog.ShowDialog("Save?", "Overwrite the save", true, Show_Dialog.MessageResult.YES, Show_Dialog.MessageResult.NO));
			WaitForOutput("(NO)");
			// While the first dialog waits for input, a second dialog returns ABORT at once
			// without consuming an answer.
			Assert.Equal(Show_Dialog.MessageResult.ABORT, await new Show_Dialog(ExceptionSupport.Activity).ShowDialog("Other", "while open"));
			input.Answers.Add("no");
			Assert.Equal(Show_Dialog.MessageResult.NO, await first);
			Assert.Contains("[Save?] Overwrite the save", output.ToString());
			// Only the buttons passed to the first dialog, YES and NO, are listed in its prompt.
			Assert.DoesNotContain("(NONE)", output.ToString());
			// the back key cancels a cancelable dialog, and the next one is shown
			input.Answers.Add("back");
			// WaitAsync bounds the wait to ten seconds, so a dialog that ignores "back" fails the
			// test instead of hanging it.
			Assert.Equal(Show_Dialog.MessageResult.CANCEL, await new Show_Dialog(ExceptionSupport.Activity).ShowDialog("Leave?", "Back pressed", true).WaitAsync(TimeSpan.FromSeconds(10)));
			// An empty answer selects OK on a dialog given no buttons.
			input.Answers.Add("");
			Assert.Equal(Show_Dialog.MessageResult.OK, await new Show_Dialog(ExceptionSupport.Activity).ShowDialog("Next", "shown"));

			input.Answers.Add("");
			Assert.True(await ExceptionSupport.ShowMessage("Connection lost", "Network", true));
			// With its third argument true, ShowMessage appends "Retry?" to the text, offers OK
			// and returns true when OK is answered.
			Assert.Contains("[Network] Connection lost\nRetry?", output.ToString());
			Assert.Contains("(OK)", output.ToString());
		}

		[Fact]
		public async Task ShownExceptionIsCopiedThenRethrownOnTheUiThread()
		{
			var rethrown = new TaskCompletionSource<Exception>();
			EventHandler<RaiseThrowableEventArgs> handler = (s, e) => { e.Handled = true; rethrown.TrySetResult(e.Exception); };
			AndroidEnvironment.UnhandledExceptionRaiser += handler;
			try
			{
				var error = new InvalidOperationException("outer", new ArgumentException("inner cause"));
				// ShowException blocks on its dialog, so it runs on a separate task and the test
				// answers it later.
				_ = Task.Run(() => ExceptionSupport.ShowException(error));
				WaitForOutput("[Exception thrown] System.ArgumentException: inner cause");
				var clipboard = (Android.Content.ClipboardManager)ExceptionSupport.Activity.GetSystemService(Android.Content.Context.ClipboardService);
				// The clipboard receives the text of the innermost exception, not of the outer
				// one.
				Assert.StartsWith("System.ArgumentException: inner cause", clipboard.Text);
				// Nothing is rethrown while the dialog is still open.
				Assert.False(rethrown.Task.IsCompleted);
				input.Answers.Add("OK");
				// After OK, the exception handed to the raiser is the same inner instance, not a
				// copy.
				Assert.Same(error.InnerException, await rethrown.Task.WaitAsync(TimeSpan.FromSeconds(10)));
			}
			finally
			{
				AndroidEnvironment.UnhandledExceptionRaiser -= handler;
			}
		}

		[Fact]
		public void CrashHandlingShowsAnUnhandledExceptionOnce()
		{
			ExceptionSupport.SubscribeMultiThreadCrashHandling();
			var error = new InvalidOperationException("unhandled on the UI thread");
			var thrown = Task.Run(() => ExceptionSupport.Activity.RunOnUiThread(() => throw error));
			WaitForOutput("[Exception thrown] System.InvalidOperationException: unhandled on the UI thread");
			input.Answers.Add("OK");
			Assert.True(thrown.Wait(10000));
			// dismissed, it is rethrown on the UI thread: already shown, it is left unhandled this time
			Thread.Sleep(500);
			// Splitting on the marker and skipping the first piece leaves one piece per
			// occurrence, so Single proves the exception was shown once, not again on its rethrow.
			Assert.Single(output.ToString().Split("[Exception thrown]").Skip(1));

			// an unobserved faulted task: the innermost exception is shown, and only once
			var unobserved = typeof(ExceptionSupport).GetMethod("TaskScheduler_UnobservedTaskException", BindingFlags.NonPublic | BindingFlags.Static);
			// The private unobserved-task handler is invoked through reflection with a null
			// sender, and the innermost exception of the AggregateException is the one expected in
			// the dialog.
			_ = Task.Run(() => unobserved.Invoke(null, new object[] { null, new UnobservedTaskExceptionEventArgs(new AggregateException(new TimeoutException("unobserved task"))) }));
			WaitForOutput("[Exception thrown] System.TimeoutException: unobserved task");
			input.Answers.Add("OK");
			Thread.Sleep(500);
			// Length minus one counts the markers: one from the UI-thread exception plus one for
			// the unobserved task gives 2.
			Assert.Equal(2, output.ToString().Split("[Exception thrown]").Length - 1);
		}

		[Fact]
		public async Task FaultedTaskExceptionsReachTheHandler()
		{
			var old = ExceptionSupport.UncaughtTaskExceptionHandler;
			var seen = new ConcurrentBag<object>();
			// The handler is replaced for the duration of the test and restored in finally,
			// because it is static state shared with other tests.
			ExceptionSupport.UncaughtTaskExceptionHandler = seen.Add;
			try
			{
				// HandleExceptions on a faulted task completes without throwing and passes the
				// exception to the handler.
				await Task.Run(() => throw new TimeoutException("late")).HandleExceptions();
				await Assert.ThrowsAsync<TaskCanceledException>(() => Task.CompletedTask.HandleExceptions());
				// The handler receives exactly one object, the TimeoutException itself and not a
				// wrapper.
				Assert.IsType<TimeoutException>(Assert.Single(seen));
			}
			finally
			{
				ExceptionSupport.UncaughtTaskExceptionHandler = old;
			}
		}
	}
}
