/*
 * Lets the user drag this object with the mouse, raising it toward the camera while it is held and
 * reporting the frame in which it is released. Awake looks up a "Background" child and a "Text"
 * child, and each frame the text's shadow plane follows the background's Z.
 */
using UnityEngine;

public class Draggable : MonoBehaviour
{
    private bool mouseDown;
    private bool wasMouseDown;
	private Transform background;
    private tk2dTextMesh textMesh;
    private TextShadower textShadower;
    private Vector2 worldMousePositionToOurPosition;
    private float tweenVelocity;

    public string Text
    {
        get { return textMesh.text; }
        set { if (textMesh.text != value) textMesh.text = value; }
    }

    public bool IsBeingDragged { get { return mouseDown; } }
    public bool WasDroppedThisFrame { get; private set; }

    private void Awake()
    {
        Transform t = transform;
        background = t.Find("Background");
        Transform textTransform = t.Find("Text");
        textMesh = textTransform.GetComponent<tk2dTextMesh>();
        textShadower = textTransform.GetComponent<TextShadower>();
    }

    private void OnMouseDown()
    {
        mouseDown = true;
    }

    private void OnMouseUp()
    {
        mouseDown = false;
    }

    private void Update()
    {
        Transform t = transform;
        if (mouseDown)
        {
            Camera camera = Utility.LastMainCamera;
            // Using the camera's distance from z = 0 as the depth puts the cursor on that plane
            // for an unrotated camera; only x and y are kept.
            Vector2 worldMousePosition = camera.ScreenToWorldPoint(
                Utility.NewVector3(Input.mousePosition, Mathf.Abs(camera.transform.position.z))
            );

            if (!wasMouseDown)
            {
                // On the first held frame, this records the offset from the cursor to this
                // object's origin, which keeps the grab point under the cursor while the object
                // has no rotation or scale.
                worldMousePositionToOurPosition = -t.InverseTransformPoint(worldMousePosition);
            }
            else
            {
                t.position = Utility.NewVector3(worldMousePosition + worldMousePositionToOurPosition, t.position.z);
            }
        }

        // This is true for exactly one Update after release, because wasMouseDown is updated only
        // at the end of Update.
        WasDroppedThisFrame = !mouseDown && wasMouseDown;

        Vector3 localPosition = t.localPosition;
        // Local Z eases to -0.13 while the object is held and back to 0 when released, over about
        // 0.025 s, and it is written only when it changes.
        float newZ = Mathf.SmoothDamp(localPosition.z, mouseDown ? -0.13f : 0f, ref tweenVelocity, 0.025f);
        
        if (localPosition.z != newZ)
        {
            localPosition.z = newZ;
            t.localPosition = localPosition;
        }
        
        textShadower.shadowPlaneZ = background.position.z;

        wasMouseDown = mouseDown;
    }
}
