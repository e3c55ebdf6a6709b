/*
 * Wraps the Java builder nested in the agent class so that managed code can configure and start
 * the agent through JNI. Each With* method passes one setting to the Java builder and wraps the
 * builder object the Java call returns, so calls can be chained, and Build takes a Context and a
 * string to end the chain. Class and method IDs are looked up on first use and kept in static
 * fields that every instance shares. Each bound method also has a static handler and a static n_
 * callback, so that Java calls on a managed subclass reach its C# overrides.
 */
using System;
using Android.Runtime;

namespace Flurry.Analytics {

	public sealed partial class FlurryAgent {
		[Register ("com/flurry/android/FlurryAgent$Builder", DoNotGenerateAcw = true)]
		public partial class Builder : Java.Lang.Object {
			/// <summary>
			/// Global reference to the Java class, filled in by JNIEnv.FindClass on the first read
			/// of class_ref and reused after that.
			/// </summary>
			internal static IntPtr java_class_handle;
			/// <summary>
			/// Method ID of the no-argument Java constructor. It stays zero until the first plain
			/// Builder is created.
			/// </summary>
			static IntPtr id_ctor;
			/// <summary>
			/// Each cb_ field caches the delegate its Get...Handler method creates, and each id_
			/// field caches a method ID. Both start empty and are filled on first use, so each
			/// lookup normally runs once per process.
			/// </summary>
			static Delegate cb_build_Landroid_content_Context_Ljava_lang_String_;
			static IntPtr id_build_Landroid_content_Context_Ljava_lang_String_;
			static Delegate cb_withCaptureUncaughtExceptions_Z;
			static IntPtr id_withCaptureUncaughtExceptions_Z;
			static Delegate cb_withContinueSessionMillis_J;
			static IntPtr id_withContinueSessionMillis_J;
			static Delegate cb_withListener_Lcom_flurry_android_FlurryAgentListener_;
			static IntPtr id_withListener_Lcom_flurry_android_FlurryAgentListener_;
			static Delegate cb_withLogEnabled_Z;
			static IntPtr id_withLogEnabled_Z;
			static Delegate cb_withLogLevel_I;
			static IntPtr id_withLogLevel_I;
			static Delegate cb_withPulseEnabled_Z;
			static IntPtr id_withPulseEnabled_Z;

			/// <summary>
			/// FindClass with the ref argument returns the handle already stored in
			/// java_class_handle when it is set. Otherwise it looks the class up and stores the
			/// result there.
			/// </summary>
			internal static IntPtr class_ref {
				get { return JNIEnv.FindClass ("com/flurry/android/FlurryAgent$Builder", ref java_class_handle); }
			}

			/// <summary>
			/// ThresholdClass and ThresholdType name this wrapper's own Java class and managed
			/// type. The methods below compare against them to tell a plain Builder from a managed
			/// subclass.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override Type ThresholdType {
				get { return typeof (FlurryAgent.Builder); }
			}

			/// <summary>
			/// Used when the runtime wraps an existing Java builder, such as the object a With*
			/// call returns. The transfer argument says whether the wrapper takes ownership of the
			/// reference.
			/// </summary>
			protected Builder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {
			}

			/// <summary>
			/// Creates the Java peer. The base call starts with no handle, so a handle that is
			/// already set here means a Java object already exists for this wrapper and a second
			/// one must not be made.
			/// </summary>
			[Register (".ctor", "()V", "")]
			public Builder () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (Handle != IntPtr.Zero)
					return;

				// A managed subclass has its own Java class, so the instance is created from
				// GetType() with the "()V" signature instead of from the cached Builder
				// constructor ID.
				if (GetType () != typeof (FlurryAgent.Builder)) {
					SetHandle (JNIEnv.StartCreateInstance (GetType (), "()V", new JValue [0]), JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "()V", new JValue [0]);
					return;
				}

				// For a plain Builder, the constructor ID is looked up once and cached. SetHandle
				// then takes over the local reference that StartCreateInstance returns.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor, new JValue [0]), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor, new JValue [0]);
			}

			/// <summary>
			/// Returns the delegate that Java uses to call build in managed code; the Register
			/// attribute on Build names this method. The delegate is created once and held in a
			/// static field, which keeps it reachable for as long as Java may call it.
			/// </summary>
			static Delegate GetBuild_Landroid_content_Context_Ljava_lang_String_Handler ()
			{
				if (cb_build_Landroid_content_Context_Ljava_lang_String_ == null)
					cb_build_Landroid_content_Context_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_Build_Landroid_content_Context_Ljava_lang_String_);
				return cb_build_Landroid_content_Context_Ljava_lang_String_;
			}

			/// <summary>
			/// Runs when Java invokes build on a managed subclass. It finds the managed peers for
			/// the builder and the context without taking ownership of either handle, converts the
			/// Java string, and calls the virtual Build so that the override runs.
			/// </summary>
			static void n_Build_Landroid_content_Context_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_context, IntPtr native_stringParam)
			{
				FlurryAgent.Builder __this = Java.Lang.Object.GetObject<FlurryAgent.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				Android.Content.Context context = Java.Lang.Object.GetObject<Android.Content.Context> (native_context, JniHandleOwnership.DoNotTransfer);
				string stringParam = JNIEnv.GetString (native_stringParam, JniHandleOwnership.DoNotTransfer);
				__this.Build (context, stringParam);
			}

			/// <summary>
			/// A plain Builder calls the Java method virtually. A subclass calls the Java base
			/// implementation non-virtually, because a virtual call would reach the subclass's Java
			/// override, come back through n_Build into the managed override and recurse. The
			/// non-virtual path looks up the method ID on every call instead of caching it.
			/// </summary>
			[Register ("build", "(Landroid/content/Context;Ljava/lang/String;)V", "GetBuild_Landroid_content_Context_Ljava_lang_String_Handler")]
			public virtual unsafe void Build (Android.Content.Context context, string stringParam)
			{
				if (id_build_Landroid_content_Context_Ljava_lang_String_ == IntPtr.Zero)
					id_build_Landroid_content_Context_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "build", "(Landroid/content/Context;Ljava/lang/String;)V");
				// The string gets a new local JNI reference here, and the finally block deletes it
				// whether the call returns or throws. The context goes in by the handle its
				// wrapper already holds, so nothing needs to be freed for it.
				IntPtr native_stringParam = JNIEnv.NewString (stringParam);
				try {
					JValue* args = stackalloc JValue [2];
					args [0] = new JValue (context);
					args [1] = new JValue (native_stringParam);
					if (GetType () == ThresholdType) {
						JNIEnv.CallVoidMethod (Handle, id_build_Landroid_content_Context_Ljava_lang_String_, args);
						return;
					}
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "build", "(Landroid/content/Context;Ljava/lang/String;)V"), args);
				} finally {
					JNIEnv.DeleteLocalRef (native_stringParam);
				}
			}

			/// <summary>
			/// Uses the same pattern as the build handler: a single cached delegate that forwards
			/// to n_WithCaptureUncaughtExceptions_Z.
			/// </summary>
			static Delegate GetWithCaptureUncaughtExceptions_ZHandler ()
			{
				if (cb_withCaptureUncaughtExceptions_Z == null)
					cb_withCaptureUncaughtExceptions_Z = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool, IntPtr>) n_WithCaptureUncaughtExceptions_Z);
				return cb_withCaptureUncaughtExceptions_Z;
			}

			/// <summary>
			/// Bridges a Java call to managed code. It runs the managed method and returns the
			/// resulting builder as a new local reference, which is how a JNI native method hands
			/// an object back to Java.
			/// </summary>
			static IntPtr n_WithCaptureUncaughtExceptions_Z (IntPtr jnienv, IntPtr native__this, bool boolean)
			{
				FlurryAgent.Builder __this = Java.Lang.Object.GetObject<FlurryAgent.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.WithCaptureUncaughtExceptions (boolean));
			}

			/// <summary>
			/// Passes the flag to the Java builder and wraps the builder that comes back.
			/// TransferLocalRef gives the returned local reference to the wrapper, so it is not
			/// left open.
			/// </summary>
			[Register ("withCaptureUncaughtExceptions", "(Z)Lcom/flurry/android/FlurryAgent$Builder;", "GetWithCaptureUncaughtExceptions_ZHandler")]
			public virtual unsafe FlurryAgent.Builder WithCaptureUncaughtExceptions (bool boolean)
			{
				if (id_withCaptureUncaughtExceptions_Z == IntPtr.Zero)
					id_withCaptureUncaughtExceptions_Z = JNIEnv.GetMethodID (class_ref, "withCaptureUncaughtExceptions", "(Z)Lcom/flurry/android/FlurryAgent$Builder;");
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (boolean);
				if (GetType () == ThresholdType)
					return Java.Lang.Object.GetObject<FlurryAgent.Builder> (JNIEnv.CallObjectMethod (Handle, id_withCaptureUncaughtExceptions_Z, args), JniHandleOwnership.TransferLocalRef);
				return Java.Lang.Object.GetObject<FlurryAgent.Builder> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "withCaptureUncaughtExceptions", "(Z)Lcom/flurry/android/FlurryAgent$Builder;"), args), JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Caches the delegate for withContinueSessionMillis, creating it on the first request.
			/// </summary>
			static Delegate GetWithContinueSessionMillis_JHandler ()
			{
				if (cb_withContinueSessionMillis_J == null)
					cb_withContinueSessionMillis_J = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, long, IntPtr>) n_WithContinueSessionMillis_J);
				return cb_withContinueSessionMillis_J;
			}

			/// <summary>
			/// The 64-bit long from Java is forwarded unchanged to the managed method.
			/// </summary>
			static IntPtr n_WithContinueSessionMillis_J (IntPtr jnienv, IntPtr native__this, long longParam)
			{
				FlurryAgent.Builder __this = Java.Lang.Object.GetObject<FlurryAgent.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.WithContinueSessionMillis (longParam));
			}

			/// <summary>
			/// Uses the same virtual or non-virtual split as WithCaptureUncaughtExceptions, with
			/// the long packed into a single JValue.
			/// </summary>
			[Register ("withContinueSessionMillis", "(J)Lcom/flurry/android/FlurryAgent$Builder;", "GetWithContinueSessionMillis_JHandler")]
			public virtual unsafe FlurryAgent.Builder WithContinueSessionMillis (long longParam)
			{
				if (id_withContinueSessionMillis_J == IntPtr.Zero)
					id_withContinueSessionMillis_J = JNIEnv.GetMethodID (class_ref, "withContinueSessionMillis", "(J)Lcom/flurry/android/FlurryAgent$Builder;");
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (longParam);
				if (GetType () == ThresholdType)
					return Java.Lang.Object.GetObject<FlurryAgent.Builder> (JNIEnv.CallObjectMethod (Handle, id_withContinueSessionMillis_J, args), JniHandleOwnership.TransferLocalRef);
				return Java.Lang.Object.GetObject<FlurryAgent.Builder> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "withContinueSessionMillis", "(J)Lcom/flurry/android/FlurryAgent$Builder;"), args), JniHandleOwnership.TransferLocalRef);
			}

			static Delegate GetWithListener_Lcom_flurry_android_FlurryAgentListener_Handler ()
			{
				if (cb_withListener_Lcom_flurry_android_FlurryAgentListener_ == null)
					cb_withListener_Lcom_flurry_android_FlurryAgentListener_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_WithListener_Lcom_flurry_android_FlurryAgentListener_);
				return cb_withListener_Lcom_flurry_android_FlurryAgentListener_;
			}

			/// <summary>
			/// Wraps the Java listener reference as an IFlurryAgentListener without taking
			/// ownership, because Java still owns the argument reference.
			/// </summary>
			static IntPtr n_WithListener_Lcom_flurry_android_FlurryAgentListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_flurryAgentListener)
			{
				FlurryAgent.Builder __this = Java.Lang.Object.GetObject<FlurryAgent.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				IFlurryAgentListener flurryAgentListener = Java.Lang.Object.GetObject<IFlurryAgentListener> (native_flurryAgentListener, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.WithListener (flurryAgentListener));
			}

			/// <summary>
			/// The listener goes into the JValue by its handle. Both branches store the wrapped
			/// result in a local that is returned once, with the same effect as the direct returns
			/// in the other With* methods.
			/// </summary>
			[Register ("withListener", "(Lcom/flurry/android/FlurryAgentListener;)Lcom/flurry/android/FlurryAgent$Builder;", "GetWithListener_Lcom_flurry_android_FlurryAgentListener_Handler")]
			public virtual unsafe FlurryAgent.Builder WithListener (IFlurryAgentListener flurryAgentListener)
			{
				if (id_withListener_Lcom_flurry_android_FlurryAgentListener_ == IntPtr.Zero)
					id_withListener_Lcom_flurry_android_FlurryAgentListener_ = JNIEnv.GetMethodID (class_ref, "withListener", "(Lcom/flurry/android/FlurryAgentListener;)Lcom/flurry/android/FlurryAgent$Builder;");
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (flurryAgentListener);
				FlurryAgent.Builder result;
				if (GetType () == ThresholdType)
					result = Java.Lang.Object.GetObject<FlurryAgent.Builder> (JNIEnv.CallObjectMethod (Handle, id_withListener_Lcom_flurry_android_FlurryAgentListener_, args), JniHandleOwnership.TransferLocalRef);
				else
					result = Java.Lang.Object.GetObject<FlurryAgent.Builder> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "withListener", "(Lcom/flurry/android/FlurryAgentListener;)Lcom/flurry/android/FlurryAgent$Builder;"), args), JniHandleOwnership.TransferLocalRef);
				return result;
			}

			/// <summary>
			/// Caches the delegate for withLogEnabled, creating it on the first request.
			/// </summary>
			static Delegate GetWithLogEnabled_ZHandler ()
			{
				if (cb_withLogEnabled_Z == null)
					cb_withLogEnabled_Z = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool, IntPtr>) n_WithLogEnabled_Z);
				return cb_withLogEnabled_Z;
			}

			/// <summary>
			/// Forwards the Java boolean to the managed WithLogEnabled and returns its result as a
			/// local reference.
			/// </summary>
			static IntPtr n_WithLogEnabled_Z (IntPtr jnienv, IntPtr native__this, bool boolean)
			{
				FlurryAgent.Builder __this = Java.Lang.Object.GetObject<FlurryAgent.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.WithLogEnabled (boolean));
			}

			/// <summary>
			/// Uses the same virtual or non-virtual dispatch as the other With* methods, passing a
			/// single boolean JValue.
			/// </summary>
			[Register ("withLogEnabled", "(Z)Lcom/flurry/android/FlurryAgent$Builder;", "GetWithLogEnabled_ZHandler")]
			public virtual unsafe FlurryAgent.Builder WithLogEnabled (bool boolean)
			{
				if (id_withLogEnabled_Z == IntPtr.Zero)
					id_withLogEnabled_Z = JNIEnv.GetMethodID (class_ref, "withLogEnabled", "(Z)Lcom/flurry/android/FlurryAgent$Builder;");
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (boolean);
				if (GetType () == ThresholdType)
					return Java.Lang.Object.GetObject<FlurryAgent.Builder> (JNIEnv.CallObjectMethod (Handle, id_withLogEnabled_Z, args), JniHandleOwnership.TransferLocalRef);
				return Java.Lang.Object.GetObject<FlurryAgent.Builder> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "withLogEnabled", "(Z)Lcom/flurry/android/FlurryAgent$Builder;"), args), JniHandleOwnership.TransferLocalRef);
			}

			static Delegate GetWithLogLevel_IHandler ()
			{
				if (cb_withLogLevel_I == null)
					cb_withLogLevel_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_WithLogLevel_I);
				return cb_withLogLevel_I;
			}

			/// <summary>
			/// The int log level passes through with no range check on either side.
			/// </summary>
			static IntPtr n_WithLogLevel_I (IntPtr jnienv, IntPtr native__this, int intParam)
			{
				FlurryAgent.Builder __this = Java.Lang.Object.GetObject<FlurryAgent.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.WithLogLevel (intParam));
			}

			/// <summary>
			/// Takes the level as a raw int, whereas the agent's static SetLogLevel takes a
			/// LogPriority and casts it to int.
			/// </summary>
			[Register ("withLogLevel", "(I)Lcom/flurry/android/FlurryAgent$Builder;", "GetWithLogLevel_IHandler")]
			public virtual unsafe FlurryAgent.Builder WithLogLevel (int intParam)
			{
				if (id_withLogLevel_I == IntPtr.Zero)
					id_withLogLevel_I = JNIEnv.GetMethodID (class_ref, "withLogLevel", "(I)Lcom/flurry/android/FlurryAgent$Builder;");
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (intParam);
				if (GetType () == ThresholdType)
					return Java.Lang.Object.GetObject<FlurryAgent.Builder> (JNIEnv.CallObjectMethod (Handle, id_withLogLevel_I, args), JniHandleOwnership.TransferLocalRef);
				return Java.Lang.Object.GetObject<FlurryAgent.Builder> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "withLogLevel", "(I)Lcom/flurry/android/FlurryAgent$Builder;"), args), JniHandleOwnership.TransferLocalRef);
			}

			static Delegate GetWithPulseEnabled_ZHandler ()
			{
				if (cb_withPulseEnabled_Z == null)
					cb_withPulseEnabled_Z = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool, IntPtr>) n_WithPulseEnabled_Z);
				return cb_withPulseEnabled_Z;
			}

			/// <summary>
			/// Forwards the Java boolean to the managed WithPulseEnabled and returns its result as
			/// a local reference.
			/// </summary>
			static IntPtr n_WithPulseEnabled_Z (IntPtr jnienv, IntPtr native__this, bool boolean)
			{
				FlurryAgent.Builder __this = Java.Lang.Object.GetObject<FlurryAgent.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.WithPulseEnabled (boolean));
			}

			/// <summary>
			/// Uses the same dispatch as the other With* methods. Its method ID is cached in
			/// id_withPulseEnabled_Z only for the plain Builder path.
			/// </summary>
			[Register ("withPulseEnabled", "(Z)Lcom/flurry/android/FlurryAgent$Builder;", "GetWithPulseEnabled_ZHandler")]
			public virtual unsafe FlurryAgent.Builder WithPulseEnabled (bool boolean)
			{
				if (id_withPulseEnabled_Z == IntPtr.Zero)
					id_withPulseEnabled_Z = JNIEnv.GetMethodID (class_ref, "withPulseEnabled", "(Z)Lcom/flurry/android/FlurryAgent$Builder;");
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (boolean);
				if (GetType () == ThresholdType)
					return Java.Lang.Object.GetObject<FlurryAgent.Builder> (JNIEnv.CallObjectMethod (Handle, id_withPulseEnabled_Z, args), JniHandleOwnership.TransferLocalRef);
				return Java.Lang.Object.GetObject<FlurryAgent.Builder> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "withPulseEnabled", "(Z)Lcom/flurry/android/FlurryAgent$Builder;"), args), JniHandleOwnership.TransferLocalRef);
			}
		}
	}
}
