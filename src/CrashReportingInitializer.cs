/*
 * On Awake, starts crash reporting with the application's cloud project id and version.
 */
using UnityEngine;
using UnityEngine.CrashLog;
public class CrashReportingInitializer : MonoBehaviour{
	void Awake () {
		CrashReporting.Init(Application.cloudProjectId, Application.version, string.Empty);
	}
}
