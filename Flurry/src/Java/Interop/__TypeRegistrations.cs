/*
 * Registers a resolver with TypeManager that maps Java class names in the com/flurry/android
 * package to .NET types. The mapping table is built on the first lookup and then reused.
 */
using Android.Runtime;

namespace Java.Interop {
	internal class __TypeRegistrations {

		static string[] package_com_flurry_android_mappings;

		public static void RegisterPackages ()
		{
			// The package names and resolver delegates are paired by index, so both arrays must
			// stay the same length.
			TypeManager.RegisterPackages (new string [] {
				"com/flurry/android"},
				new System.Converter<string, System.Type> [] {
							lookup_com_flurry_android_package});
		}

		private static System.Type Lookup (string[] mappings, string javaType)
		{
			var mt = TypeManager.LookupTypeMapping (mappings, javaType);
			// A missing mapping yields null, not an exception.
			return (mt == null) ? null : global::System.Type.GetType (mt);
		}

		private static System.Type lookup_com_flurry_android_package (string klass)
		{
			if (package_com_flurry_android_mappings == null) {
				// Each entry is a Java class name, a colon, then the .NET type name.
				package_com_flurry_android_mappings = new string[] {
					"com/flurry/android/FlurryAgent:Flurry.Analytics.FlurryAgent",
					"com/flurry/android/FlurryAgent$Builder:Flurry.Analytics.FlurryAgent/Builder",
					"com/flurry/android/FlurryEventRecordStatus:Flurry.Analytics.FlurryEventRecordStatus",
					"com/flurry/android/FlurryInstallReceiver:Flurry.Analytics.FlurryInstallReceiver",
					"com/flurry/android/FlurrySyndicationEventName:Flurry.Analytics.FlurrySyndicationEventName"
				};
			}
			return Lookup (package_com_flurry_android_mappings, klass);
		}
	}
}
