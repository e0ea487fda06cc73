// Stand-in for the engine's crash reporting (UnityEngine.CrashLog): reports nothing; Init records its arguments.
namespace UnityEngine.CrashLog
{
	public static class CrashReporting
	{
		public static bool Initialized { get; private set; }
		public static string CloudProjectId { get; private set; }
		public static string AppVersion { get; private set; }
		public static string UserMetadata { get; private set; }

		public static void Init(string cloudProjectId, string appVersion, string userMetadata)
		{
			Initialized = true;
			CloudProjectId = cloudProjectId;
			AppVersion = appVersion;
			UserMetadata = userMetadata;
		}
	}
}
