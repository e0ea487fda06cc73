/*
 * Shows the first child only when the application's cloud project id matches the constant below,
 * ignoring case, and hides it otherwise.
 */
using UnityEngine;

public class DevelopmentBuildLabel : MonoBehaviour
{
    private const string developmentCloudProjectId = "YOUR_CLOUD_PROJECT_ID";

    private void Awake()
    {
        bool active = Application.cloudProjectId.ToLowerInvariant() == developmentCloudProjectId.ToLowerInvariant();
        transform.GetChild(0).gameObject.SetActive(active);
    }
}
