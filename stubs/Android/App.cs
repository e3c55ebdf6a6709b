// Stand-in for Mono.Android's Android.App, Android.Content and Android.OS types: only the members
// the project calls. The dialog is shown on the console: it prints its title, message and buttons,
// then clicks the button whose label is read from standard input (the positive one on an empty
// line or at the end of input). "back" cancels a cancelable dialog, as the back key does.
using System;
using System.Collections.Generic;

namespace Android
{
	public static class Resource
	{
		public static class Attribute
		{
			public const int AlertDialogIcon = 16843605;
		}
	}
}

namespace Android.OS
{
	public static class Environment
	{
		/// <summary>The device's external storage: EXTERNAL_STORAGE as a device sets it, else /sdcard.</summary>
		public static Java.IO.File ExternalStorageDirectory
		{
			get { return new Java.IO.File(System.Environment.GetEnvironmentVariable("EXTERNAL_STORAGE") ?? "/sdcard"); }
		}
	}
}

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
		public const string ClipboardService = "clipboard";
		ClipboardManager clipboard = new ClipboardManager();

		public object GetSystemService(string name)
		{
			return name == ClipboardService ? clipboard : null;
		}
	}

	public class ClipboardManager : Java.Lang.Object
	{
		public string Text { get; set; }
	}

	public class DialogClickEventArgs : EventArgs
	{
	}

	public interface IDialogInterface
	{
	}

	public interface IDialogInterfaceOnCancelListener
	{
		void OnCancel(IDialogInterface dialog);
	}
}

namespace Android.App
{
	using Android.Content;

	public class Activity : Context
	{
		/// <summary>Runs the action now; what it throws goes to the unhandled-exception handlers, as on the device.</summary>
		public void RunOnUiThread(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Android.Runtime.AndroidEnvironment.RaiseUnhandled(e);
			}
		}
	}

	public class AlertDialog : IDialogInterface
	{
		public class Builder
		{
			string title, message;
			bool cancelable;
			IDialogInterfaceOnCancelListener cancelListener;
			readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> buttons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

			public Builder(Context context) { }

			public Builder SetIconAttribute(int attrId) { return this; }
			public Builder SetTitle(string title) { this.title = title; return this; }
			public Builder SetMessage(string message) { this.message = message; return this; }
			public Builder SetCancelable(bool cancelable) { this.cancelable = cancelable; return this; }
			public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener) { cancelListener = listener; return this; }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { return AddButton(0, text, handler); }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { return AddButton(1, text, handler); }
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { return AddButton(2, text, handler); }

			Builder AddButton(int index, string text, EventHandler<DialogClickEventArgs> handler)
			{
				while (buttons.Count <= index)
					buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(null, null));
				buttons[index] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler);
				return this;
			}

			public AlertDialog Show()
			{
				Console.WriteLine("[" + title + "] " + message);
				foreach (var b in buttons)
					if (!string.IsNullOrEmpty(b.Key))
						Console.WriteLine("  (" + b.Key + ")");
				var answer = (Console.In.ReadLine() ?? "").Trim();
				var dialog = new AlertDialog();
				if (cancelable && answer == "back")
				{
					if (cancelListener != null)
						cancelListener.OnCancel(dialog);
					return dialog;
				}
				int clicked = 0;
				for (int i = 0; i < buttons.Count; i++)
					if (answer.Length > 0 && string.Equals(buttons[i].Key, answer, StringComparison.OrdinalIgnoreCase))
						clicked = i;
				if (clicked < buttons.Count && buttons[clicked].Value != null)
					buttons[clicked].Value(this, new DialogClickEventArgs());
				return dialog;
			}
		}
	}
}
