/*
 * On start, disables every minimum-camera-distance changer and sets the main camera's positioner
 * to no edge margin, no minimum on-screen width, and this minimum distance.
 */
using UnityEngine;

public class EndOfLevelCameraMover : MonoBehaviour
{
    public float minimumDistance = 14;

    private void Start()
    {
        Changer<MinimumCameraDistanceChanger>.DisableAll();

        CameraPositioner positioner = Utility.LastMainCamera.GetComponent<CameraPositioner>();
        positioner.screenEdgeMargin = 0;
        positioner.minimumOnScreenWidth = 0;
        positioner.minimumDistance = minimumDistance;
    }
}
