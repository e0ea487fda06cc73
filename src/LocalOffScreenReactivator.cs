/*
 * Keeps registered objects disabled while they are off camera and re-enables each one once its
 * tracked transform comes within its radius of the view. Deactivate records the object on the
 * single instance set by Awake and disables it. Update checks every record against camera bounds
 * that are computed at most once per frame, and nulls the slots it re-enables. After the
 * level-complete event, checking stops for good.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalOffScreenReactivator : MonoBehaviour
{
    private struct OffScreenGameObject
    {
        public GameObject gameObject;
        public float radius;
        public Transform transform;

        public OffScreenGameObject(GameObject gameObject, float radius, Transform transform)
        {
            this.gameObject = gameObject;
            this.radius = radius;
            this.transform = transform;
        }
    }

    private static Bounds cameraBounds;
    private static int cameraBoundsUpdatedFrame = -1;
    private static LocalOffScreenReactivator instance;
    private bool levelFinished;
    /// <summary>
    /// Re-enabled entries become null slots, and Update trims only a trailing run of them, so gaps
    /// before a live entry stay in the list.
    /// </summary>
    private List<OffScreenGameObject?> objects = new List<OffScreenGameObject?>();

    public static void Deactivate(GameObject gameObject, float radius, Transform transform)
    {
        // After OnDestroy nulls the list, the call returns without disabling the object.
        if (instance.objects == null) return;
        instance.objects.Add(new OffScreenGameObject(gameObject, radius, transform));
        gameObject.SetActive(false);
    }

    public static Bounds CameraBounds
    {
        get
        {
            int frameCount = Time.frameCount;

            if (frameCount != cameraBoundsUpdatedFrame)
            {
                Camera camera = Utility.LastMainCamera;
                // This is the distance along the view to the z = 0 plane: a camera at z = -10
                // gives 10.
                var zDistance = -camera.transform.position.z;
                Vector3 bottomLeftInWorld = camera.ViewportToWorldPoint(new Vector3(0, 0, zDistance));
                Vector3 topRightInWorld = camera.ViewportToWorldPoint(new Vector3(1, 1, zDistance));
                Vector3 cameraCenter = (topRightInWorld + bottomLeftInWorld) / 2;
                Vector3 cameraSizeInWorld = topRightInWorld - bottomLeftInWorld;
                cameraBounds = new Bounds(cameraCenter, cameraSizeInWorld);
                cameraBoundsUpdatedFrame = frameCount;
            }

            return cameraBounds;
        }
    }

    public static bool IsOnScreen(Vector3 position, float radius)
    {
        Bounds bounds = CameraBounds;
        if (bounds.Contains(position)) return true;
        // Outside the box, being within the radius still counts: with radius 10, a squared
        // distance of 100 is not below 100, so the result is false.
        return bounds.SqrDistance(position) < radius * radius;
    }

    void Awake()
    {
        instance = this;

        LevelComplete.Complete += LevelCompleted;
    }

    void LevelCompleted()
    {
        levelFinished = true;
    }

    void Update()
    {
        if (levelFinished) return;

        int i;
        int count = objects.Count;
        int firstEmptyIndex = -1;

        for (i = 0; i < count; i++)
        {
            OffScreenGameObject? nullableObject = objects[i];

            if (!nullableObject.HasValue)
            {
                if (firstEmptyIndex == -1)
                {
                    firstEmptyIndex = i;
                }
                continue;
            }
            // A filled slot breaks any run of nulls, so firstEmptyIndex ends as the start of the
            // trailing run.
            firstEmptyIndex = -1;

            OffScreenGameObject o = nullableObject.Value;

            if (IsOnScreen(o.transform.position, o.radius))
            {
                o.gameObject.SetActive(true);
                objects[i] = null;

                if (firstEmptyIndex == -1)
                    firstEmptyIndex = i;
            }
        }

        if (firstEmptyIndex != -1)
        {
            // With [A, null, B] and B on screen, firstEmptyIndex ends at 2, which leaves [A,
            // null].
            objects.RemoveRange(firstEmptyIndex, count - firstEmptyIndex);
        }
    }

    void OnDestroy()
    {
        objects.Clear();
        objects = null;

        LevelComplete.Complete -= LevelCompleted;
    }
}
