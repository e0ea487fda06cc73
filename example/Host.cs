using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The engine's work that the stand-ins leave to their host: the root motion and collider height
/// that the characters' animations would give, and the contacts of bodies with static colliders.
/// </summary>
public static class Host
{
    /// <summary>
    /// The run animation's root motion at full forward velocity, in units per second: CharacterControl2D
    /// scales it by 1.301065 to its top speed of 11.94 units/s.
    /// </summary>
    public const float RunSpeed = 9.18f;
    const float ContactDistance = 0.01f;
    static HashSet<(Rigidbody2D, Collider2D)> touching = new HashSet<(Rigidbody2D, Collider2D)>();

    public static void Step()
    {
        // One fixed step a frame, so the contacts come between physics steps.
        EngineLoop.FrameTime = Time.fixedDeltaTime;
        foreach (var animator in Object.FindObjectsOfType<Animator>())
        {
            animator.SetFloat("Collider Height Fraction", 1);
            animator.deltaPosition = new Vector3(Mathf.Abs(animator.GetFloat("Forward Velocity")) * RunSpeed * Time.deltaTime, 0, 0);
        }
        EngineLoop.Step();
        Contacts();
    }

    /// <summary>
    /// Pushes each dynamic body out of the static colliders it overlaps, stops its motion into
    /// them, and sends it OnCollisionEnter2D or OnCollisionStay2D. Box bounds stand for the shapes.
    /// </summary>
    static void Contacts()
    {
        var statics = new List<Collider2D>();
        foreach (var c in Object.FindObjectsOfType<Collider2D>())
            if (c.enabled && !c.isTrigger && c.attachedRigidbody == null)
                statics.Add(c);
        var now = new HashSet<(Rigidbody2D, Collider2D)>();
        foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
        {
            if (body.isKinematic)
                continue;
            Vector2 step = body.velocity * Time.fixedDeltaTime;
            foreach (var other in statics)
            {
                var contacts = new List<ContactPoint2D>();
                foreach (var own in body.GetComponentsInChildren<Collider2D>())
                {
                    if (!own.enabled || own.isTrigger)
                        continue;
                    Bounds a = own.bounds, b = other.bounds;
                    float x = Mathf.Min(a.max.x, b.max.x) - Mathf.Max(a.min.x, b.min.x);
                    float y = Mathf.Min(a.max.y, b.max.y) - Mathf.Max(a.min.y, b.min.y);
                    if (x <= -ContactDistance || y <= -ContactDistance)
                        continue;
                    // Out along the axis on which the last step brought them together.
                    bool vertical = y - Mathf.Abs(step.y) < x - Mathf.Abs(step.x);
                    Vector2 normal = vertical ? new Vector2(0, Mathf.Sign(a.center.y - b.center.y)) : new Vector2(Mathf.Sign(a.center.x - b.center.x), 0);
                    body.position += normal * Mathf.Max(0, vertical ? y : x);
                    float into = Vector2.Dot(body.velocity, normal);
                    if (into < 0)
                        body.velocity -= normal * into;
                    contacts.Add(new ContactPoint2D(b.ClosestPoint(a.center), normal, other, own));
                }
                if (contacts.Count == 0)
                    continue;
                var pair = (body, other);
                now.Add(pair);
                body.SendMessage(touching.Contains(pair) ? "OnCollisionStay2D" : "OnCollisionEnter2D",
                    new Collision2D(other, contacts.ToArray(), body.velocity), SendMessageOptions.DontRequireReceiver);
            }
        }
        touching = now;
    }
}
