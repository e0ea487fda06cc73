/*
 * Reads the mouse as a fire button and as an aim point in world space.
 */
using UnityEngine;

public static class Mouse
{
    public static bool Fire { get { return Input.GetMouseButton(0); } }

    public static Vector2 AbsoluteAim
    {
        get
        {
            Camera cam = Utility.LastMainCamera;

            if (cam != null)
            {
                Vector3 mousePos = Input.mousePosition;
                // Sets the screen point's depth to the camera's distance from z = 0. For a camera
                // at z = -10 looking along +z, the point lands on the z = 0 plane.
                mousePos.z = Mathf.Abs(cam.transform.position.z);
                return cam.ScreenToWorldPoint(mousePos);
            }

            // Falls back to the default aim when there is no camera.
            return CharacterInput.DefaultAim;
        }
    }
}
