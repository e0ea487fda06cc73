/*
 * Lets a Changer override CameraPositioner.minimumDistance on the main camera and restore the
 * value captured in StartOnce. The positioner and the default are static, so all instances share
 * them.
 */
using UnityEngine;

public class MinimumCameraDistanceChanger : Changer<MinimumCameraDistanceChanger>
{
    public float distance;

    static CameraPositioner cameraPositioner;
    static float defaultDistance;

    protected override void StartOnce()
    {
        cameraPositioner = Camera.main.GetComponent<CameraPositioner>();
        defaultDistance = cameraPositioner.minimumDistance;
    }

    protected override void Apply()
    {
        cameraPositioner.minimumDistance = distance;
    }

    protected override void ApplyDefault()
    {
        cameraPositioner.minimumDistance = defaultDistance;
    }
}
