using UnityEngine;

/// <summary>
/// Eases the object's local position towards Target; it stays put until a target is set.
/// </summary>
public class SmoothDampTowards : MonoBehaviour
{
    public float smoothTime = 0.1f;

    private Vector3? target;
    private float velocityX, velocityY, velocityZ;

    public Vector3 Target
    {
        get { return target ?? transform.localPosition; }
        set { target = value; }
    }

    private void Update()
    {
        if (target == null)
            return;

        Transform t = transform;
        Vector3 position = t.localPosition;
        Vector3 goal = target.Value;
        Vector3 newPosition = new Vector3(
            Mathf.SmoothDamp(position.x, goal.x, ref velocityX, smoothTime),
            Mathf.SmoothDamp(position.y, goal.y, ref velocityY, smoothTime),
            Mathf.SmoothDamp(position.z, goal.z, ref velocityZ, smoothTime)
        );

        // Assigns only on change, so a settled object's transform is left alone.
        if (newPosition != position)
            t.localPosition = newPosition;
    }
}
