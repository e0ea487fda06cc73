using UnityEngine;

/// <summary>
/// A touch slider: it follows the touch that began within <c>radius</c> of it until that touch
/// ends. Output is the touch's offset from the slider in its own axes, divided by the radius and
/// clamped to length 1; it is zero while untouched.
/// </summary>
public class Slider : MonoBehaviour
{
    public float radius = 1;

    int? fingerId;

    public Vector2 Output { get; private set; }

    /// <summary>
    /// Output along the slider's own x axis; a slider turned in the scene reads another direction.
    /// </summary>
    public float Output1D { get { return Output.x; } }

    void Update()
    {
        Output = Vector2.zero;

        for (int i = 0, count = Input.touchCount; i < count; ++i)
        {
            Touch touch = Input.GetTouch(i);
            if (fingerId == null ? touch.phase != TouchPhase.Began : touch.fingerId != fingerId.Value)
                continue;

            Vector2 offset = Offset(touch.position);
            if (fingerId == null)
            {
                // A touch that begins outside the slider belongs to something else.
                if (offset.sqrMagnitude > 1)
                    continue;
                fingerId = touch.fingerId;
            }

            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                break;

            Output = offset.sqrMagnitude > 1 ? offset.normalized : offset;
            return;
        }

        fingerId = null;
    }

    /// <summary>
    /// The screen point projected onto the slider's plane by the UI camera, in the slider's own
    /// axes, divided by the radius.
    /// </summary>
    Vector2 Offset(Vector2 screenPosition)
    {
        Camera camera = Utility.UICamera;
        Transform t = transform;
        float depth = Mathf.Abs(camera.transform.position.z - t.position.z);
        return (Vector2)t.InverseTransformPoint(camera.ScreenToWorldPoint(Utility.NewVector3(screenPosition, depth))) / radius;
    }
}
