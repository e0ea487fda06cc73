/*
 * Shows the cursor for one Update only if NeedMouseThisFrame was called since the previous Update,
 * then clears the request. It also records whether the mouse moved.
 */
using UnityEngine;

public class MouseCursorManager : MonoBehaviour
{
    public static bool MouseMovedLastFrame { get; private set; }
    private Vector3 lastMousePosition;

    static bool needMouseThisFrame = false;

    public static void NeedMouseThisFrame()
    {
        needMouseThisFrame = true;
    }

    void Update()
    {
        Vector3 currentMousePosition = Input.mousePosition;
        Vector3 mouseMotion = lastMousePosition - currentMousePosition;
        // More than one pixel on either axis counts as motion.
        MouseMovedLastFrame = Mathf.Abs(mouseMotion.x) > 1 || Mathf.Abs(mouseMotion.y) > 1;
        lastMousePosition = currentMousePosition;

        Cursor.visible = needMouseThisFrame;
        needMouseThisFrame = false;
    }
}
