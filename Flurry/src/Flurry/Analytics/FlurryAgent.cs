/*
 * Exposes the static API of the Java agent class to C#. Each method turns its arguments into JNI
 * values, calls the matching static Java method and converts any result back. Method IDs are
 * resolved against the class handle from class_ref on first use and cached in the id_ fields.
 * Strings and dictionaries get new local references, which a finally block deletes, while Java
 * objects such as a Context or a Throwable go in by the handle their wrapper already holds. The
 * SessionStarted event builds on SetFlurryAgentListener, installing one shared listener object
 * while any handlers are attached and clearing it after the last one is removed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.Runtime;

namespace Flurry.Analytics {
	[Register ("com/flurry/android/FlurryAgent", DoNotGenerateAcw = true)]
	public sealed partial class FlurryAgent : Java.Lang.Object {
		/// <summary>
		/// Weak reference to the listener implementor that SessionStarted installs. Because it is
		/// weak, it does not keep the implementor alive by itself, and the event accessors create a
		/// new implementor when the reference no longer holds one.
		/// </summary>
		static WeakReference sessionStartedListener;

		/// <summary>
		/// Global reference to the Java class, set on the first read of class_ref.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// One cached static method ID per bound Java method. Each stays zero until that method is
		/// first called, and the JNI parameter types in the name give every overload its own slot.
		/// </summary>
		static IntPtr id_getAgentVersion;
		static IntPtr id_isSessionActive;
		static IntPtr id_getReleaseVersion;
		static IntPtr id_getSessionId;
		static IntPtr id_addOrigin_Ljava_lang_String_Ljava_lang_String_;
		static IntPtr id_addOrigin_Ljava_lang_String_Ljava_lang_String_Ljava_util_Map_;
		static IntPtr id_addSessionProperty_Ljava_lang_String_Ljava_lang_String_;
		static IntPtr id_clearLocation;
		static IntPtr id_endTimedEvent_Ljava_lang_String_;
		static IntPtr id_endTimedEvent_Ljava_lang_String_Ljava_util_Map_;
		static IntPtr id_init_Landroid_content_Context_Ljava_lang_String_;
		static IntPtr id_logEvent_Lcom_flurry_android_FlurrySyndicationEventName_Ljava_lang_String_Ljava_util_Map_;
		static IntPtr id_logEvent_Ljava_lang_String_;
		static IntPtr id_logEvent_Ljava_lang_String_Z;
		static IntPtr id_logEvent_Ljava_lang_String_Ljava_util_Map_;
		static IntPtr id_logEvent_Ljava_lang_String_Ljava_util_Map_Z;
		static IntPtr id_onEndSession_Landroid_content_Context_;
		static IntPtr id_onError_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;
		static IntPtr id_onError_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Throwable_;
		static IntPtr id_onEvent_Ljava_lang_String_;
		static IntPtr id_onEvent_Ljava_lang_String_Ljava_util_Map_;
		static IntPtr id_onPageView;
		static IntPtr id_onStartSession_Landroid_content_Context_;
		static IntPtr id_onStartSession_Landroid_content_Context_Ljava_lang_String_;
		static IntPtr id_setAge_I;
		static IntPtr id_setCaptureUncaughtExceptions_Z;
		static IntPtr id_setContinueSessionMillis_J;
		static IntPtr id_setFlurryAgentListener_Lcom_flurry_android_FlurryAgentListener_;
		static IntPtr id_setGender_B;
		static IntPtr id_setLocation_FF;
		static IntPtr id_setLocationCriteria_Landroid_location_Criteria_;
		static IntPtr id_setLogEnabled_Z;
		static IntPtr id_setLogEvents_Z;
		static IntPtr id_setLogLevel_I;
		static IntPtr id_setPulseEnabled_Z;
		static IntPtr id_setReportLocation_Z;
		static IntPtr id_setSessionOrigin_Ljava_lang_String_Ljava_lang_String_;
		static IntPtr id_setUserId_Ljava_lang_String_;
		static IntPtr id_setVersionName_Ljava_lang_String_;
		
		/// <summary>
		/// Casts the Gender value to sbyte to fit the Java byte parameter of setGender, then calls
		/// the internal overload that makes the JNI call.
		/// </summary>
		public static void SetGender (Gender gender) => SetGender ((sbyte) gender);
		
		/// <summary>
		/// Adding a handler creates the listener implementor on first use, registers it through
		/// SetFlurryAgentListener and attaches the handler to it. Later handlers reuse the same
		/// implementor through sessionStartedListener.
		/// </summary>
		public static event EventHandler SessionStarted {
			add { Java.Interop.EventHelper.AddEventHandler<Flurry.Analytics.IFlurryAgentListener, Flurry.Analytics.IFlurryAgentListenerImplementor>(
					ref sessionStartedListener,
				() => new Flurry.Analytics.IFlurryAgentListenerImplementor (null),
				SetFlurryAgentListener,
				h => h.Handler += value); }
			// Removing a handler detaches it. Once the implementor reports that it has no handlers
			// left, the Java listener is cleared by passing null to SetFlurryAgentListener.
			remove { Java.Interop.EventHelper.RemoveEventHandler<Flurry.Analytics.IFlurryAgentListener, Flurry.Analytics.IFlurryAgentListenerImplementor>(
					ref sessionStartedListener,
				Flurry.Analytics.IFlurryAgentListenerImplementor.__IsEmpty,
				(v) => SetFlurryAgentListener (null),
				h => h.Handler -= value); }
		}

		/// <summary>
		/// FindClass returns the handle already stored in java_class_handle when it is set, and
		/// otherwise looks the class up and stores it there.
		/// </summary>
		internal static IntPtr class_ref {
			get { return JNIEnv.FindClass ("com/flurry/android/FlurryAgent", ref java_class_handle); }
		}

		/// <summary>
		/// Reported to the base Java.Lang.Object. The class is sealed, so the runtime type always
		/// equals ThresholdType.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (FlurryAgent); }
		}

		/// <summary>
		/// Instances are made only by the runtime when it wraps an existing Java object. Every
		/// bound member of the class is static, so no instance is needed to use it.
		/// </summary>
		internal FlurryAgent (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {
		}

		/// <summary>
		/// Calls the static getAgentVersion and returns its int directly. A primitive result leaves
		/// no reference to free.
		/// </summary>
		public static int AgentVersion {
			[Register ("getAgentVersion", "()I", "GetGetAgentVersionHandler")]
			get {
				if (id_getAgentVersion == IntPtr.Zero)
					id_getAgentVersion = JNIEnv.GetStaticMethodID (class_ref, "getAgentVersion", "()I");
				return JNIEnv.CallStaticIntMethod (class_ref, id_getAgentVersion);
			}
		}

		/// <summary>
		/// Returns the Java boolean as is, with the method ID cached after the first read.
		/// </summary>
		public static bool IsSessionActive {
			[Register ("isSessionActive", "()Z", "GetIsSessionActiveHandler")]
			get {
				if (id_isSessionActive == IntPtr.Zero)
					id_isSessionActive = JNIEnv.GetStaticMethodID (class_ref, "isSessionActive", "()Z");
				return JNIEnv.CallStaticBooleanMethod (class_ref, id_isSessionActive);
			}
		}

		/// <summary>
		/// The Java string returned by the call arrives as a local reference. GetString with
		/// TransferLocalRef converts it and releases that reference.
		/// </summary>
		public static string ReleaseVersion {
			[Register ("getReleaseVersion", "()Ljava/lang/String;", "GetGetReleaseVersionHandler")]
			get {
				if (id_getReleaseVersion == IntPtr.Zero)
					id_getReleaseVersion = JNIEnv.GetStaticMethodID (class_ref, "getReleaseVersion", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallStaticObjectMethod (class_ref, id_getReleaseVersion), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Each read calls getSessionId again, so the managed side keeps no copy of the value
		/// between reads.
		/// </summary>
		public static string SessionId {
			[Register ("getSessionId", "()Ljava/lang/String;", "GetGetSessionIdHandler")]
			get {
				if (id_getSessionId == IntPtr.Zero)
					id_getSessionId = JNIEnv.GetStaticMethodID (class_ref, "getSessionId", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallStaticObjectMethod (class_ref, id_getSessionId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Both strings become new local references before the try block. The finally block deletes
		/// both after the static call, whether it returns or throws.
		/// </summary>
		[Register ("addOrigin", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
		public static unsafe void AddOrigin (string stringParam, string stringParam2)
		{
			if (id_addOrigin_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
				id_addOrigin_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "addOrigin", "(Ljava/lang/String;Ljava/lang/String;)V");
			IntPtr native_stringParam = JNIEnv.NewString (stringParam);
			IntPtr native_stringParam2 = JNIEnv.NewString (stringParam2);
			try {
				JValue* args = stackalloc JValue [2];
				args [0] = new JValue (native_stringParam);
				args [1] = new JValue (native_stringParam2);
				JNIEnv.CallStaticVoidMethod (class_ref, id_addOrigin_Ljava_lang_String_Ljava_lang_String_, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_stringParam);
				JNIEnv.DeleteLocalRef (native_stringParam2);
			}
		}

		/// <summary>
		/// The dictionary becomes a Java Map local reference through JavaDictionary and is deleted
		/// along with the strings afterwards. It is the third JValue, matching the (String, String,
		/// Map) signature.
		/// </summary>
		[Register ("addOrigin", "(Ljava/lang/String;Ljava/lang/String;Ljava/util/Map;)V", "")]
		public static unsafe void AddOrigin (string stringParam, string stringParam2, IDictionary<string, string> map)
		{
			if (id_addOrigin_Ljava_lang_String_Ljava_lang_String_Ljava_util_Map_ == IntPtr.Zero)
				id_addOrigin_Ljava_lang_String_Ljava_lang_String_Ljava_util_Map_ = JNIEnv.GetStaticMethodID (class_ref, "addOrigin", "(Ljava/lang/String;Ljava/lang/String;Ljava/util/Map;)V");
			IntPtr native_stringParam = JNIEnv.NewString (stringParam);
			IntPtr native_stringParam2 = JNIEnv.NewString (stringParam2);
			IntPtr native_map = JavaDictionary<string, string>.ToLocalJniHandle (map);
			try {
				JValue* args = stackalloc JValue [3];
				args [0] = new JValue (native_stringParam);
				args [1] = new JValue (native_stringParam2);
				args [2] = new JValue (native_map);
				JNIEnv.CallStaticVoidMethod (class_ref, id_addOrigin_Ljava_lang_String_Ljava_lang_String_Ljava_util_Map_, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_stringParam);
				JNIEnv.DeleteLocalRef (native_stringParam2);
				JNIEnv.DeleteLocalRef (native_map);
			}
		}

		/// <summary>
		/// Passes the two strings in the order given. Neither is checked on the managed side before
		/// the call.
		/// </summary>
		[Register ("addSessionProperty", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
		public static unsafe void AddSessionProperty (string stringParam, string stringParam2)
		{
			if (id_addSessionProperty_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
				id_addSessionProperty_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "addSessionProperty", "(Ljava/lang/String;Ljava/lang/String;)V");
			IntPtr native_stringParam = JNIEnv.NewString (stringParam);
			IntPtr native_stringParam2 = JNIEnv.NewString (stringParam2);
			try {
				JValue* args = stackalloc JValue [2];
				args [0] = new JValue (native_stringParam);
				args [1] = new JValue (native_stringParam2);
				JNIEnv.CallStaticVoidMethod (class_ref, id_addSessionProperty_Ljava_lang_String_Ljava_lang_String_, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_stringParam);
				JNIEnv.DeleteLocalRef (native_stringParam2);
			}
		}

		/// <summary>
		/// Takes no arguments, so the CallStaticVoidMethod overload without a JValue array is used.
		/// </summary>
		[Register ("clearLocation", "()V", "")]
		public static void ClearLocation ()
		{
			if (id_clearLocation == IntPtr.Zero)
				id_clearLocation = JNIEnv.GetStaticMethodID (class_ref, "clearLocation", "()V");
			JNIEnv.CallStaticVoidMethod (class_ref, id_clearLocation);
		}

		/// <summary>
		/// In the single-string form, the local string reference lives only for the duration of the
		/// static call.
		/// </summary>
		[Register ("endTimedEvent", "(Ljava/lang/String;)V", "")]
		public static unsafe void EndTimedEvent (string stringParam)
		{
			if (id_endTimedEvent_Ljava_lang_String_ == IntPtr.Zero)
				id_endTimedEvent_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "endTimedEvent", "(Ljava/lang/String;)V");
			IntPtr native_stringParam = JNIEnv.NewString (stringParam);
			try {
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (native_stringParam);
				JNIEnv.CallStaticVoidMethod (class_ref, id_endTimedEvent_Ljava_lang_String_, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_stringParam);
			}
		}

		/// <summary>
		/// Works like the single-string form, plus a Map built from the dictionary, which is also
		/// deleted in the finally block.
		/// </summary>
		[Register ("endTimedEvent", "(Ljava/lang/String;Ljava/util/Map;)V", "")]
		public static unsafe void EndTimedEvent (string stringParam, IDictionary<string, string> map)
		{
			if (id_endTimedEvent_Ljava_lang_String_Ljava_util_Map_ == IntPtr.Zero)
				id_endTimedEvent_Ljava_lang_String_Ljava_util_Map_ = JNIEnv.GetStaticMethodID (class_ref, "endTimedEvent", "(Ljava/lang/String;Ljava/util/Map;)V");
			IntPtr native_stringParam = JNIEnv.NewString (stringParam);
			IntPtr native_map = JavaDictionary<string, string>.ToLocalJniHandle (map);
			try {
				JValue* args = stackalloc JValue [2];
				args [0] = new JValue (native_stringParam);
				args [1] = new JValue (native_map);
				JNIEnv.CallStaticVoidMethod (class_ref, id_endTimedEvent_Ljava_lang_String_Ljava_util_Map_, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_stringParam);
				JNIEnv.DeleteLocalRef (native_map);
			}
		}

		/// <summary>
		/// The context goes in by its existing handle, so only the string reference created here is
		/// freed.
		/// </summary>
		[Obsolete ("deprecated")]
		[Register ("init", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
		public static unsafe void Init (Android.Content.Context context, string stringParam)
		{
			if (id_init_Landroid_content_Context_Ljava_lang_String_ == IntPtr.Zero)
				id_init_Landroid_content_Context_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "init", "(Landroid/content/Context;Ljava/lang/String;)V");
			IntPtr native_stringParam = JNIEnv.NewString (stringParam);
			try {
				JValue* args = stackalloc JValue [2];
				args [0] = new JValue (context);
				args [1] = new JValue (native_stringParam);
				JNIEnv.CallStaticVoidMethod (class_ref, id_init_Landroid_content_Context_Ljava_lang_String_, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_stringParam);
			}
		}

		/// <summary>
		/// The result is wrapped with TransferLocalRef before the finally block runs, so the
		/// returned wrapper owns the result reference while the argument references are still
		/// deleted. The event name is a Java object and goes in by its handle.
		/// </summary>
		[Register ("logEvent", "(Lcom/flurry/android/FlurrySyndicationEventName;Ljava/lang/String;Ljava/util/Map;)Lcom/flurry/android/FlurryEventRecordStatus;", "")]
		public static unsafe FlurryEventRecordStatus LogEvent (FlurrySyndicationEventName flurrySyndicationEventName, string stringParam, IDictionary<string, string> map)
		{
			if (id_logEvent_Lcom_flurry_android_FlurrySyndicationEventName_Ljava_lang_String_Ljava_util_Map_ == IntPtr.Zero)
				id_logEvent_Lcom_flurry_android_FlurrySyndicationEventName_Ljava_lang_String_Ljava_util_Map_ = JNIEnv.GetStaticMethodID (class_ref, "logEvent", "(Lcom/flurry/android/FlurrySyndicationEventName;Ljava/lang/String;Ljava/util/Map;)Lcom/flurry/android/FlurryEventRecordStatus;");
			IntPtr native_stringParam = JNIEnv.NewString (stringParam);
			IntPtr native_map = JavaDictionary<string, string>.ToLocalJniHandle (map);
			try {
				JValue* args = stackalloc JValue [3];
				args [0] = new JValue (flurrySyndicationEventName);
				args [1] = new JValue (native_stringParam);
				args [2] = new JValue (native_map);
				return Java.Lang.Object.GetObject<FlurryEventRecordStatus> (JNIEnv.CallStaticObjectMethod (class_ref, id_logEvent_Lcom_flurry_android_FlurrySyndicationEventName_Ljava_lang_String_Ljava_util_Map_, args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_stringParam);
				JNIEnv.DeleteLocalRef (native_map);
			}
		}

		/// <summary>
		/// Each LogEvent overload returns the Java status object wrapped as a
		/// FlurryEventRecordStatus.
		/// </summary>
		[Register ("logEvent", "(Ljava/lang/String;)Lcom/flurry/android/FlurryEventRecordStatus;", "")]
		public static unsafe FlurryEventRecordStatus LogEvent (string stringParam)
		{
			if (id_logEvent_Ljava_lang_String_ == IntPtr.Zero)
				id_logEvent_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "logEvent", "(Ljava/lang/String;)Lcom/flurry/android/FlurryEventRecordStatus;");
			IntPtr native_stringParam = JNIEnv.NewString (stringParam);
			try {
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (native_stringParam);
				return Java.Lang.Object.GetObject<FlurryEventRecordStatus> (JNIEnv.CallStaticObjectMethod (class_ref, id_logEvent_Ljava_lang_String_, args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_stringParam);
			}
		}

		/// <summary>
		/// The bool is the second JValue, matching the (String, boolean) signature.
		/// </summary>
		[Register ("logEvent", "(Ljava/lang/String;Z)Lcom/flurry/android/FlurryEventRecordStatus;", "")]
		public static unsafe FlurryEventRecordStatus LogEvent (string stringParam, bool boolean)
		{
			if (id_logEvent_Ljava_lang_String_Z == IntPtr.Zero)
				id_logEvent_Ljava_lang_String_Z = JNIEnv.GetStaticMethodID (class_ref, "logEvent", "(Ljava/lang/String;Z)Lcom/flurry/android/FlurryEventRecordStatus;");
			IntPtr native_stringParam = JNIEnv.NewString (stringParam);
			try {
				JValue* args = stackalloc JValue [2];
				args [0] = new JValue (native_stringParam);
				args [1] = new JValue (boolean);
				return Java.Lang.Object.GetObject<FlurryEventRecordStatus> (JNIEnv.CallStaticObjectMethod (class_ref, id_logEvent_Ljava_lang_String_Z, args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_stringParam);
			}
		}

		/// <summary>
		/// Both the string reference and the map reference are deleted after the result has been
		/// wrapped.
		/// </summary>
		[Register ("logEvent", "(Ljava/lang/String;Ljava/util/Map;)Lcom/flurry/android/FlurryEventRecordStatus;", "")]
		public static unsafe FlurryEventRecordStatus LogEvent (string stringParam, IDictionary<string, string> map)
		{
			if (id_logEvent_Ljava_lang_String_Ljava_util_Map_ == IntPtr.Zero)
				id_logEvent_Ljava_lang_String_Ljava_util_Map_ = JNIEnv.GetStaticMethodID (class_ref, "logEvent", "(Ljava/lang/String;Ljava/util/Map;)Lcom/flurry/android/FlurryEventRecordStatus;");
			IntPtr native_stringParam = JNIEnv.NewString (stringParam);
			IntPtr native_map = JavaDictionary<string, string>.ToLocalJniHandle (map);
			try {
				JValue* args = stackalloc JValue [2];
				args [0] = new JValue (native_stringParam);
				args [1] = new JValue (native_map);
				return Java.Lang.Object.GetObject<FlurryEventRecordStatus> (JNIEnv.CallStaticObjectMethod (class_ref, id_logEvent_Ljava_lang_String_Ljava_util_Map_, args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_stringParam);
				JNIEnv.DeleteLocalRef (native_map);
			}
		}

		/// <summary>
		/// Argument order is string, map, bool, matching (String, Map, boolean). Only the string
		/// and the map need freeing.
		/// </summary>
		[Register ("logEvent", "(Ljava/lang/String;Ljava/util/Map;Z)Lcom/flurry/android/FlurryEventRecordStatus;", "")]
		public static unsafe FlurryEventRecordStatus LogEvent (string stringParam, IDictionary<string, string> map, bool boolean)
		{
			if (id_logEvent_Ljava_lang_String_Ljava_util_Map_Z == IntPtr.Zero)
				id_logEvent_Ljava_lang_String_Ljava_util_Map_Z = JNIEnv.GetStaticMethodID (class_ref, "logEvent", "(Ljava/lang/String;Ljava/util/Map;Z)Lcom/flurry/android/FlurryEventRecordStatus;");
			IntPtr native_stringParam = JNIEnv.NewString (stringParam);
			IntPtr native_map = JavaDictionary<string, string>.ToLocalJniHandle (map);
			try {
				JValue* args = stackalloc JValue [3];
				args [0] = new JValue (native_stringParam);
				args [1] = new JValue (native_map);
				args [2] = new JValue (boolean);
				return Java.Lang.Object.GetObject<FlurryEventRecordStatus> (JNIEnv.CallStaticObjectMethod (class_ref, id_logEvent_Ljava_lang_String_Ljava_util_Map_Z, args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_stringParam);
				JNIEnv.DeleteLocalRef (native_map);
			}
		}

		/// <summary>
		/// The context goes in by the handle its wrapper owns, so there is no local reference to
		/// delete and no try/finally block.
		/// </summary>
		[Register ("onEndSession", "(Landroid/content/Context;)V", "")]
		public static unsafe void OnEndSession (Android.Content.Context context)
		{
			if (id_onEndSession_Landroid_content_Context_ == IntPtr.Zero)
				id_onEndSession_Landroid_content_Context_ = JNIEnv.GetStaticMethodID (class_ref, "onEndSession", "(Landroid/content/Context;)V");
			JValue* args = stackalloc JValue [1];
			args [0] = new JValue (context);
			JNIEnv.CallStaticVoidMethod (class_ref, id_onEndSession_Landroid_content_Context_, args);
		}

		/// <summary>
		/// Creates three string references in argument order and deletes all three in the finally
		/// block.
		/// </summary>
		[Obsolete ("deprecated")]
		[Register ("onError", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "")]
		public static unsafe void OnError (string stringParam, string stringParam2, string stringParam3)
		{
			if (id_onError_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
				id_onError_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "onError", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V");
			IntPtr native_stringParam = JNIEnv.NewString (stringParam);
			IntPtr native_stringParam2 = JNIEnv.NewString (stringParam2);
			IntPtr native_stringParam3 = JNIEnv.NewString (stringParam3);
			try {
				JValue* args = stackalloc JValue [3];
				args [0] = new JValue (native_stringParam);
				args [1] = new JValue (native_stringParam2);
				args [2] = new JValue (native_stringParam3);
				JNIEnv.CallStaticVoidMethod (class_ref, id_onError_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_stringParam);
				JNIEnv.DeleteLocalRef (native_stringParam2);
				JNIEnv.DeleteLocalRef (native_stringParam3);
			}
		}

		/// <summary>
		/// Only the two string references are created and deleted here. The Throwable goes in by
		/// the handle its wrapper holds.
		/// </summary>
		[Register ("onError", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/Throwable;)V", "")]
		public static unsafe void OnError (string stringParam, string stringParam2, Java.Lang.Throwable throwable)
		{
			if (id_onError_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Throwable_ == IntPtr.Zero)
				id_onError_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Throwable_ = JNIEnv.GetStaticMethodID (class_ref, "onError", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/Throwable;)V");
			IntPtr native_stringParam = JNIEnv.NewString (stringParam);
			IntPtr native_stringParam2 = JNIEnv.NewString (stringParam2);
			try {
				JValue* args = stackalloc JValue [3];
				args [0] = new JValue (native_stringParam);
				args [1] = new JValue (native_stringParam2);
				args [2] = new JValue (throwable);
				JNIEnv.CallStaticVoidMethod (class_ref, id_onError_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Throwable_, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_stringParam);
				JNIEnv.DeleteLocalRef (native_stringParam2);
			}
		}

		/// <summary>
		/// In the single-string form, the string reference is deleted after the call.
		/// </summary>
		[Obsolete ("deprecated")]
		[Register ("onEvent", "(Ljava/lang/String;)V", "")]
		public static unsafe void OnEvent (string stringParam)
		{
			if (id_onEvent_Ljava_lang_String_ == IntPtr.Zero)
				id_onEvent_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "onEvent", "(Ljava/lang/String;)V");
			IntPtr native_stringParam = JNIEnv.NewString (stringParam);
			try {
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (native_stringParam);
				JNIEnv.CallStaticVoidMethod (class_ref, id_onEvent_Ljava_lang_String_, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_stringParam);
			}
		}

		/// <summary>
		/// Uses the same Map conversion and cleanup as LogEvent(string, IDictionary), but the Java
		/// method returns nothing.
		/// </summary>
		[Obsolete ("deprecated")]
		[Register ("onEvent", "(Ljava/lang/String;Ljava/util/Map;)V", "")]
		public static unsafe void OnEvent (string stringParam, IDictionary<string, string> map)
		{
			if (id_onEvent_Ljava_lang_String_Ljava_util_Map_ == IntPtr.Zero)
				id_onEvent_Ljava_lang_String_Ljava_util_Map_ = JNIEnv.GetStaticMethodID (class_ref, "onEvent", "(Ljava/lang/String;Ljava/util/Map;)V");
			IntPtr native_stringParam = JNIEnv.NewString (stringParam);
			IntPtr native_map = JavaDictionary<string, string>.ToLocalJniHandle (map);
			try {
				JValue* args = stackalloc JValue [2];
				args [0] = new JValue (native_stringParam);
				args [1] = new JValue (native_map);
				JNIEnv.CallStaticVoidMethod (class_ref, id_onEvent_Ljava_lang_String_Ljava_util_Map_, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_stringParam);
				JNIEnv.DeleteLocalRef (native_map);
			}
		}

		/// <summary>
		/// Takes no arguments, so there is nothing to convert or free.
		/// </summary>
		[Register ("onPageView", "()V", "")]
		public static void OnPageView ()
		{
			if (id_onPageView == IntPtr.Zero)
				id_onPageView = JNIEnv.GetStaticMethodID (class_ref, "onPageView", "()V");
			JNIEnv.CallStaticVoidMethod (class_ref, id_onPageView);
		}

		/// <summary>
		/// Like OnEndSession, it passes only the context's existing handle, so no cleanup is
		/// needed.
		/// </summary>
		[Register ("onStartSession", "(Landroid/content/Context;)V", "")]
		public static unsafe void OnStartSession (Android.Content.Context context)
		{
			if (id_onStartSession_Landroid_content_Context_ == IntPtr.Zero)
				id_onStartSession_Landroid_content_Context_ = JNIEnv.GetStaticMethodID (class_ref, "onStartSession", "(Landroid/content/Context;)V");
			JValue* args = stackalloc JValue [1];
			args [0] = new JValue (context);
			JNIEnv.CallStaticVoidMethod (class_ref, id_onStartSession_Landroid_content_Context_, args);
		}

		/// <summary>
		/// Adds a string to the context; that string reference is the only one freed afterwards.
		/// </summary>
		[Obsolete ("deprecated")]
		[Register ("onStartSession", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
		public static unsafe void OnStartSession (Android.Content.Context context, string stringParam)
		{
			if (id_onStartSession_Landroid_content_Context_Ljava_lang_String_ == IntPtr.Zero)
				id_onStartSession_Landroid_content_Context_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "onStartSession", "(Landroid/content/Context;Ljava/lang/String;)V");
			IntPtr native_stringParam = JNIEnv.NewString (stringParam);
			try {
				JValue* args = stackalloc JValue [2];
				args [0] = new JValue (context);
				args [1] = new JValue (native_stringParam);
				JNIEnv.CallStaticVoidMethod (class_ref, id_onStartSession_Landroid_content_Context_Ljava_lang_String_, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_stringParam);
			}
		}

		/// <summary>
		/// The int is passed to Java without a range check.
		/// </summary>
		[Register ("setAge", "(I)V", "")]
		public static unsafe void SetAge (int intParam)
		{
			if (id_setAge_I == IntPtr.Zero)
				id_setAge_I = JNIEnv.GetStaticMethodID (class_ref, "setAge", "(I)V");
			JValue* args = stackalloc JValue [1];
			args [0] = new JValue (intParam);
			JNIEnv.CallStaticVoidMethod (class_ref, id_setAge_I, args);
		}

		/// <summary>
		/// The flag is passed to Java as a single boolean JValue.
		/// </summary>
		[Register ("setCaptureUncaughtExceptions", "(Z)V", "")]
		[Obsolete ("deprecated")]
		public static unsafe void SetCaptureUncaughtExceptions (bool boolean)
		{
			if (id_setCaptureUncaughtExceptions_Z == IntPtr.Zero)
				id_setCaptureUncaughtExceptions_Z = JNIEnv.GetStaticMethodID (class_ref, "setCaptureUncaughtExceptions", "(Z)V");
			JValue* args = stackalloc JValue [1];
			args [0] = new JValue (boolean);
			JNIEnv.CallStaticVoidMethod (class_ref, id_setCaptureUncaughtExceptions_Z, args);
		}

		/// <summary>
		/// The long goes across unchanged as the J parameter.
		/// </summary>
		[Obsolete ("deprecated")]
		[Register ("setContinueSessionMillis", "(J)V", "")]
		public static unsafe void SetContinueSessionMillis (long longParam)
		{
			if (id_setContinueSessionMillis_J == IntPtr.Zero)
				id_setContinueSessionMillis_J = JNIEnv.GetStaticMethodID (class_ref, "setContinueSessionMillis", "(J)V");
			JValue* args = stackalloc JValue [1];
			args [0] = new JValue (longParam);
			JNIEnv.CallStaticVoidMethod (class_ref, id_setContinueSessionMillis_J, args);
		}

		/// <summary>
		/// SessionStarted also calls this method to install its shared implementor, and passes null
		/// to clear it after the last handler is removed.
		/// </summary>
		[Obsolete ("deprecated")]
		[Register ("setFlurryAgentListener", "(Lcom/flurry/android/FlurryAgentListener;)V", "")]
		public static unsafe void SetFlurryAgentListener (IFlurryAgentListener flurryAgentListener)
		{
			if (id_setFlurryAgentListener_Lcom_flurry_android_FlurryAgentListener_ == IntPtr.Zero)
				id_setFlurryAgentListener_Lcom_flurry_android_FlurryAgentListener_ = JNIEnv.GetStaticMethodID (class_ref, "setFlurryAgentListener", "(Lcom/flurry/android/FlurryAgentListener;)V");
			JValue* args = stackalloc JValue [1];
			args [0] = new JValue (flurryAgentListener);
			JNIEnv.CallStaticVoidMethod (class_ref, id_setFlurryAgentListener_Lcom_flurry_android_FlurryAgentListener_, args);
		}

		/// <summary>
		/// Makes the JNI call for the public SetGender(Gender), passing the sbyte as the Java byte
		/// parameter.
		/// </summary>
		[Register ("setGender", "(B)V", "")]
		internal static unsafe void SetGender (sbyte byteParam)
		{
			if (id_setGender_B == IntPtr.Zero)
				id_setGender_B = JNIEnv.GetStaticMethodID (class_ref, "setGender", "(B)V");
			JValue* args = stackalloc JValue [1];
			args [0] = new JValue (byteParam);
			JNIEnv.CallStaticVoidMethod (class_ref, id_setGender_B, args);
		}

		/// <summary>
		/// The two floats are passed in the order given as the two float parameters of setLocation.
		/// </summary>
		[Register ("setLocation", "(FF)V", "")]
		public static unsafe void SetLocation (float floatParam, float floatParam2)
		{
			if (id_setLocation_FF == IntPtr.Zero)
				id_setLocation_FF = JNIEnv.GetStaticMethodID (class_ref, "setLocation", "(FF)V");
			JValue* args = stackalloc JValue [2];
			args [0] = new JValue (floatParam);
			args [1] = new JValue (floatParam2);
			JNIEnv.CallStaticVoidMethod (class_ref, id_setLocation_FF, args);
		}

		/// <summary>
		/// The Criteria object goes in by the handle its wrapper holds, so nothing is freed
		/// afterwards.
		/// </summary>
		[Obsolete ("deprecated")]
		[Register ("setLocationCriteria", "(Landroid/location/Criteria;)V", "")]
		public static unsafe void SetLocationCriteria (Android.Locations.Criteria criteria)
		{
			if (id_setLocationCriteria_Landroid_location_Criteria_ == IntPtr.Zero)
				id_setLocationCriteria_Landroid_location_Criteria_ = JNIEnv.GetStaticMethodID (class_ref, "setLocationCriteria", "(Landroid/location/Criteria;)V");
			JValue* args = stackalloc JValue [1];
			args [0] = new JValue (criteria);
			JNIEnv.CallStaticVoidMethod (class_ref, id_setLocationCriteria_Landroid_location_Criteria_, args);
		}

		/// <summary>
		/// The flag is passed to Java as a single boolean JValue.
		/// </summary>
		[Obsolete ("deprecated")]
		[Register ("setLogEnabled", "(Z)V", "")]
		public static unsafe void SetLogEnabled (bool boolean)
		{
			if (id_setLogEnabled_Z == IntPtr.Zero)
				id_setLogEnabled_Z = JNIEnv.GetStaticMethodID (class_ref, "setLogEnabled", "(Z)V");
			JValue* args = stackalloc JValue [1];
			args [0] = new JValue (boolean);
			JNIEnv.CallStaticVoidMethod (class_ref, id_setLogEnabled_Z, args);
		}

		/// <summary>
		/// Same single-boolean call shape as the other static setters, with its own cached method
		/// ID.
		/// </summary>
		[Register ("setLogEvents", "(Z)V", "")]
		public static unsafe void SetLogEvents (bool boolean)
		{
			if (id_setLogEvents_Z == IntPtr.Zero)
				id_setLogEvents_Z = JNIEnv.GetStaticMethodID (class_ref, "setLogEvents", "(Z)V");
			JValue* args = stackalloc JValue [1];
			args [0] = new JValue (boolean);
			JNIEnv.CallStaticVoidMethod (class_ref, id_setLogEvents_Z, args);
		}

		/// <summary>
		/// The LogPriority value is cast to int to match the (I)V signature. For example,
		/// LogPriority.Debug goes across as 3.
		/// </summary>
		[Register ("setLogLevel", "(I)V", "")]
		[Obsolete ("deprecated")]
		public static unsafe void SetLogLevel ([GeneratedEnum] Android.Util.LogPriority intParam)
		{
			if (id_setLogLevel_I == IntPtr.Zero)
				id_setLogLevel_I = JNIEnv.GetStaticMethodID (class_ref, "setLogLevel", "(I)V");
			JValue* args = stackalloc JValue [1];
			args [0] = new JValue ((int) intParam);
			JNIEnv.CallStaticVoidMethod (class_ref, id_setLogLevel_I, args);
		}

		/// <summary>
		/// The flag is passed to Java as a single boolean JValue.
		/// </summary>
		[Obsolete ("deprecated")]
		[Register ("setPulseEnabled", "(Z)V", "")]
		public static unsafe void SetPulseEnabled (bool boolean)
		{
			if (id_setPulseEnabled_Z == IntPtr.Zero)
				id_setPulseEnabled_Z = JNIEnv.GetStaticMethodID (class_ref, "setPulseEnabled", "(Z)V");
			JValue* args = stackalloc JValue [1];
			args [0] = new JValue (boolean);
			JNIEnv.CallStaticVoidMethod (class_ref, id_setPulseEnabled_Z, args);
		}

		/// <summary>
		/// Passes the flag as is, with its method ID cached on first use.
		/// </summary>
		[Register ("setReportLocation", "(Z)V", "")]
		public static unsafe void SetReportLocation (bool boolean)
		{
			if (id_setReportLocation_Z == IntPtr.Zero)
				id_setReportLocation_Z = JNIEnv.GetStaticMethodID (class_ref, "setReportLocation", "(Z)V");
			JValue* args = stackalloc JValue [1];
			args [0] = new JValue (boolean);
			JNIEnv.CallStaticVoidMethod (class_ref, id_setReportLocation_Z, args);
		}

		/// <summary>
		/// Both strings become local references that the finally block deletes after the call.
		/// </summary>
		[Register ("setSessionOrigin", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
		public static unsafe void SetSessionOrigin (string stringParam, string stringParam2)
		{
			if (id_setSessionOrigin_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
				id_setSessionOrigin_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "setSessionOrigin", "(Ljava/lang/String;Ljava/lang/String;)V");
			IntPtr native_stringParam = JNIEnv.NewString (stringParam);
			IntPtr native_stringParam2 = JNIEnv.NewString (stringParam2);
			try {
				JValue* args = stackalloc JValue [2];
				args [0] = new JValue (native_stringParam);
				args [1] = new JValue (native_stringParam2);
				JNIEnv.CallStaticVoidMethod (class_ref, id_setSessionOrigin_Ljava_lang_String_Ljava_lang_String_, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_stringParam);
				JNIEnv.DeleteLocalRef (native_stringParam2);
			}
		}

		/// <summary>
		/// The string reference created here is deleted whether or not the call throws.
		/// </summary>
		[Register ("setUserId", "(Ljava/lang/String;)V", "")]
		public static unsafe void SetUserId (string stringParam)
		{
			if (id_setUserId_Ljava_lang_String_ == IntPtr.Zero)
				id_setUserId_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "setUserId", "(Ljava/lang/String;)V");
			IntPtr native_stringParam = JNIEnv.NewString (stringParam);
			try {
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (native_stringParam);
				JNIEnv.CallStaticVoidMethod (class_ref, id_setUserId_Ljava_lang_String_, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_stringParam);
			}
		}

		/// <summary>
		/// Uses the same single-string pattern as SetUserId, with its own cached method ID.
		/// </summary>
		[Register ("setVersionName", "(Ljava/lang/String;)V", "")]
		public static unsafe void SetVersionName (string stringParam)
		{
			if (id_setVersionName_Ljava_lang_String_ == IntPtr.Zero)
				id_setVersionName_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "setVersionName", "(Ljava/lang/String;)V");
			IntPtr native_stringParam = JNIEnv.NewString (stringParam);
			try {
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (native_stringParam);
				JNIEnv.CallStaticVoidMethod (class_ref, id_setVersionName_Ljava_lang_String_, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_stringParam);
			}
		}
	}
}
