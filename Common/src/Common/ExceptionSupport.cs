/*
 * Turns exceptions from the Android runtime, the app domain, unobserved tasks and faulted tasks
 * into a modal dialog whose text is also copied to the clipboard. Once the dialog is dismissed, it
 * rethrows the exception on the UI thread. SubscribeMultiThreadCrashHandling wires up these
 * sources. Every dialog and clipboard call goes through the static Activity, which must be set
 * first. The handlers share shownExceptions, so an exception that comes back after its dialog can
 * be told apart from a new one.
 */
using Android.Runtime;
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Common {
	public static partial class ExceptionSupport {
		public static Action<object> UncaughtTaskExceptionHandler;
		// table which contains the exceptions that have already had <ShowException> called (the objects
		// themselves: an exception's text grows each time it is rethrown)
		static HashSet<object> shownExceptions = new HashSet<object>();

		internal static int SkipException = 0;

		/// <summary>
		/// Shows a message dialog. Returns false if the dialog could not be shown.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="title"></param>
		/// <param name="retry"></param>
		public static async Task<bool> ShowMessage(string text, string title = "", bool retry = false) {
			// retry only appends a question to the text, since the dialog has just an OK button.
			// Any exception here yields false, after breaking into an attached debugger.
			try {
				if (retry) {
					text += "\nRetry?";
				}

				Show_Dialog popup = new Show_Dialog(Activity);
				await popup.ShowDialog(title, text, SetCancelable: true, PositiveButton: Show_Dialog.MessageResult.OK, NegativeButton: Show_Dialog.MessageResult.NONE, NeutralButton: Show_Dialog.MessageResult.NONE, IconAttribute: Android.Resource.Attribute.AlertDialogIcon);
			} catch (Exception) {
				if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Shows an exception message and then rethrows the exception on the UI thread.
		/// </summary>
		/// <param name="exc"></param>
		public static void ShowException(Exception exc) {
			try {
				// Logs the whole chain of exceptions but shows, copies and rethrows only the
				// innermost one. That innermost object is what goes into shownExceptions, so the
				// Android raiser recognises it when it comes back.
				var message = exc.ToString();
				while(exc.InnerException != null) {
					exc = exc.InnerException;
					message += "\n" + exc;
				}
				shownExceptions.Add(exc);
				MyDebug.WriteLine(message);

				var popup = new Show_Dialog(Activity);
				var exceptionUnwinder = ExceptionDispatchInfo.Capture(exc);
				var text = exc.ToString();
				save_text_to_clipboard(text);
				// The dialog is not awaited: the method returns at once, and the continuation
				// rethrows with the original stack trace after OK is pressed.
				popup.ShowDialog("Exception thrown", text, SetCancelable: false, PositiveButton: Show_Dialog.MessageResult.OK, NegativeButton: Show_Dialog.MessageResult.NONE, NeutralButton: Show_Dialog.MessageResult.NONE, IconAttribute: Android.Resource.Attribute.AlertDialogIcon)
					.ContinueWith(x => ErrorMessageDismissed(exceptionUnwinder));
			} catch(Exception) {
				if (System.Diagnostics.Debugger.IsAttached) {
					System.Diagnostics.Debugger.Break();
				}
			}
		}

		public static Android.App.Activity Activity;

		static void save_text_to_clipboard(string text) {
			var clipboard = (Android.Content.ClipboardManager)Activity.GetSystemService(Android.Content.Context.ClipboardService);
			clipboard.Text = text;
		}

		/// <summary>
		/// Passes every exception of a faulted task to <see cref="UncaughtTaskExceptionHandler"/>.
		/// </summary>
		/// <param name="task"></param>
		public static void ReportAndExit(Task task) {
			// Returning true for each inner exception keeps Handle from throwing. If the handler
			// throws, it is called again with an AggregateException of both exceptions.
			task.Exception.Handle(delegate (Exception e) {
				if (null != UncaughtTaskExceptionHandler) {
					try {
						UncaughtTaskExceptionHandler(e);
					} catch (Exception ex) {
						UncaughtTaskExceptionHandler(new AggregateException(e, ex));
					}
				}
				return true; // Mono: "Unhandled Task Exception" w/o this
			});
		}

		static public Task HandleExceptions(this Task task) {
			// The continuation runs only on fault, inline on the completing thread; for a task
			// that completes normally the returned task ends Canceled.
			return task.ContinueWith(ReportAndExit, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
		}

		public static void SubscribeMultiThreadCrashHandling() {
			AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
			UncaughtTaskExceptionHandler = DisambiguateException;
		}

		static void AndroidEnvironment_UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs args) {
			// When the rethrown exception reaches here it is already in the set, so Handled stays
			// false and the runtime's default handling takes over.
			if (!shownExceptions.Contains(args.Exception)) {
				shownExceptions.Add(args.Exception);
				ShowException(args.Exception);
				args.Handled = true;
			} else {
				args.Handled = false;
			}
		}

		static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs args) {
			shownExceptions.Add(args.Exception);
			ShowException(args.Exception);
		}

		static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args) {
			DisambiguateException(args.ExceptionObject);
		}

		static void DisambiguateException(object excobj) {
			shownExceptions.Add(excobj);
			if (excobj is Exception) {
				ShowException(excobj as Exception);
			} else if (excobj is Java.Lang.Exception) {
				ShowJavaException(excobj as Java.Lang.Exception);
			}
		}

		/// <summary>
		/// Follows the same path as ShowException, but without unwrapping, without recording the
		/// object and without a try, so failures reach the caller.
		/// </summary>
		public static void ShowJavaException(Java.Lang.Exception exc) {
			var popup = new Show_Dialog(Activity);
			ExceptionDispatchInfo capture = ExceptionDispatchInfo.Capture(exc);
			string text = exc.ToString();
			save_text_to_clipboard(text);
			popup.ShowDialog("Exception thrown", text, SetCancelable: false, PositiveButton: Show_Dialog.MessageResult.OK, NegativeButton: Show_Dialog.MessageResult.NONE, NeutralButton: Show_Dialog.MessageResult.NONE, IconAttribute: Android.Resource.Attribute.AlertDialogIcon)
				.ContinueWith(x => ErrorMessageDismissed(capture));
		}

		static void ErrorMessageDismissed(ExceptionDispatchInfo exceptionUnwinder) {
			Activity.RunOnUiThread(() => exceptionUnwinder.Throw());
		}

	}
}
