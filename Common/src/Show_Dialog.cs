using System;
using Android.Content;
using Android.App;
using Android.Runtime;
using Android.OS;
using System.Threading.Tasks;

	public class Show_Dialog
	{
		private Activity mcontext;

		public Show_Dialog(Activity activity)
		{
			mcontext = activity;
		}

		/// <summary>
		/// Note: If a second dialog is attempted to be shown while another one is still open, the second attempt returns <see cref="MessageResult.ABORT"/> immediately without showing the second dialog.
		/// </summary>
		/// <param name="PositiveButton">Note: LEAVE OUT TO NOT USE THIS ButtonType!</param>
		/// <param name="NegativeButton">Note: LEAVE OUT TO NOT USE THIS ButtonType!</param>
		/// <param name="NeutralButton">Note: LEAVE OUT TO NOT USE THIS ButtonType!</param>
		/// <param name="IconAttribute">Note: LEAVE OUT TO USE DEFAULT ICON</param>
		public Task<MessageResult> ShowDialog(string Title, string Message, bool SetCancelable = false, MessageResult PositiveButton = MessageResult.OK, MessageResult NegativeButton = MessageResult.NONE, MessageResult NeutralButton = MessageResult.NONE, int IconAttribute = global::Android.Resource.Attribute.AlertDialogIcon)
		{
			var tcs = new TaskCompletionSource<MessageResult>();				
			if(dialog_showing)
			{
				//dialog already showing, only one at a time allowed, so return right away with MessageResult.ABORT
				tcs.SetResult(MessageResult.ABORT);
				return tcs.Task;
			}
			dialog_showing = true;
			var builder = new AlertDialog.Builder ( this.mcontext );
			builder.SetIconAttribute(IconAttribute);
			builder.SetTitle(Title);
			builder.SetMessage(Message);
			builder.SetCancelable(SetCancelable);
			builder.SetOnCancelListener(new CancelListener(() =>{
				dialog_showing = false;
				tcs.SetResult(MessageResult.CANCEL);
			}));
			builder.SetPositiveButton(PositiveButton != MessageResult.NONE ? PositiveButton.ToString() : string.Empty,
     		(senderAlert, args) =>{
     			dialog_showing = false;
     			tcs.SetResult(PositiveButton);
     		});

     		builder.SetNegativeButton(NegativeButton != MessageResult.NONE ? NegativeButton.ToString() : string.Empty,
     		(a,b) =>{
     			dialog_showing = false;
     			tcs.SetResult(NegativeButton);
     		});				

     		builder.SetNeutralButton(NeutralButton != MessageResult.NONE ? NeutralButton.ToString() : string.Empty,
     		(a,b) =>{
     			dialog_showing = false;
     			tcs.SetResult(NeutralButton);
     		});

     		mcontext.RunOnUiThread(() => {	
     				builder.Show();
     		});
     		return tcs.Task;
		}			
		
		public enum MessageResult
		{
			NONE,
			OK,
			CANCEL,
			ABORT,
			RETRY,
			IGNORE,
			YES,
			NO,
		}
		static bool dialog_showing;

		/// <summary>
		/// Called when the user dismisses a cancelable dialog with the back key or a tap outside it.
		/// </summary>
		class CancelListener : Java.Lang.Object, IDialogInterfaceOnCancelListener
		{
			readonly Action cancelled;
			public CancelListener(Action cancelled) { this.cancelled = cancelled; }
			public void OnCancel(IDialogInterface dialog) { cancelled(); }
		}
	}
