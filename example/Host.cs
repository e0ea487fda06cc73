using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The engine's work that the stand-ins leave to their host: the root motion, ducking state and
/// collider height that the characters' animations would give, and the contacts and triggers of
/// the 2D colliders.
/// </summary>
public static class Host
{
    /// <summary>
    /// The run animation's root motion at full forward velocity, in units per second: CharacterControl2D
    /// scales it by 1.301065 to its top speed of 11.94 units/s.
    /// </summary>
    public const float RunSpeed = 9.18f;
    /// <summary>
    /// The collider height, as a fraction of standing height, that the ducking animation gives.
    /// </summary>
    public const float DuckingHeightFraction = 0.5f;
    const float ContactDistance = 0.01f;
    static Dictionary<(Collider2D, Collider2D), Collision2D> touching = new Dictionary<(Collider2D, Collider2D), Collision2D>();
    static HashSet<(Collider2D, Collider2D)> overlapping = new HashSet<(Collider2D, Collider2D)>();

    public static void Step()
    {
        // One fixed step a frame, so the contacts come between physics steps.
        EngineLoop.FrameTime = Time.fixedDeltaTime;
        foreach (var animator in Object.FindObjectsOfType<Animator>())
        {
            bool ducking = animator.GetBool("Duck");
            animator.SetCurrentAnimatorStateInfo(0, ducking ? new AnimatorStateInfo("Base Layer.Ducking") : default(AnimatorStateInfo));
            animator.SetFloat("Collider Height Fraction", ducking ? DuckingHeightFraction : 1);
            animator.deltaPosition = new Vector3(Mathf.Abs(animator.GetFloat("Forward Velocity")) * RunSpeed * Time.deltaTime, 0, 0);
        }
        EngineLoop.Step();
        Contacts();
    }

    /// <summary>
    /// The project's 2D collision settings: a team's layers (its characters and shots, its
    /// vehicles) do not collide with each other.
    /// </summary>
    public static bool IgnoresCollision(int layerA, int layerB)
    {
        for (int team = 0; team < 4; team++)
        {
            var layers = new[] { Utility.Layers.Team(team), Utility.Layers.TeamVehicles(team) };
            if (layers.Contains(layerA) && layers.Contains(layerB))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Pushes each dynamic body out of the static colliders it overlaps and stops its motion into
    /// them; finds the overlaps of colliders on two bodies (one of them dynamic) and of triggers
    /// with colliders (one of the two on a body). Then sends, for each pair of colliders,
    /// OnCollisionEnter2D, OnCollisionStay2D or OnCollisionExit2D to the bodies, and
    /// OnTriggerEnter2D, OnTriggerStay2D or OnTriggerExit2D to both colliders' objects and their
    /// bodies'. Box bounds stand for the shapes.
    /// </summary>
    static void Contacts()
    {
        var colliders = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();
        var statics = colliders.Where(c => !c.isTrigger && c.attachedRigidbody == null).ToArray();
        var now = new Dictionary<(Collider2D, Collider2D), Collision2D>();
        foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
        {
            if (body.isKinematic)
                continue;
            Vector2 step = body.velocity * Time.fixedDeltaTime;
            foreach (var other in statics)
            {
                foreach (var own in body.GetComponentsInChildren<Collider2D>())
                {
                    if (!own.enabled || own.isTrigger || IgnoresCollision(own.gameObject.layer, other.gameObject.layer))
                        continue;
                    Bounds a = own.bounds, b = other.bounds;
                    if (!Overlap(a, b, out float x, out float y))
                        continue;
                    // Out along the axis on which the last step brought them together.
                    bool vertical = y - Mathf.Abs(step.y) < x - Mathf.Abs(step.x);
                    Vector2 normal = vertical ? new Vector2(0, Mathf.Sign(a.center.y - b.center.y)) : new Vector2(Mathf.Sign(a.center.x - b.center.x), 0);
                    body.position += normal * Mathf.Max(0, vertical ? y : x);
                    float into = Vector2.Dot(body.velocity, normal);
                    if (into < 0)
                        body.velocity -= normal * into;
                    AddContact(now, own, other, normal, body.velocity);
                }
            }
        }

        var triggers = new HashSet<(Collider2D, Collider2D)>();
        for (int i = 0; i < colliders.Length; i++)
        {
            for (int j = i + 1; j < colliders.Length; j++)
            {
                Collider2D a = colliders[i], b = colliders[j];
                Rigidbody2D bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                if (bodyA == bodyB || IgnoresCollision(a.gameObject.layer, b.gameObject.layer))
                    continue;
                Bounds boundsA = a.bounds, boundsB = b.bounds;
                if (!Overlap(boundsA, boundsB, out float x, out float y))
                    continue;
                if (a.isTrigger || b.isTrigger)
                    triggers.Add((a, b));
                else if (bodyA != null && bodyB != null && !(bodyA.isKinematic && bodyB.isKinematic))
                {
                    // Each normal points toward its receiver, along the axis of least overlap.
                    Vector2 normal = y < x ? new Vector2(0, Mathf.Sign(boundsA.center.y - boundsB.center.y)) : new Vector2(Mathf.Sign(boundsA.center.x - boundsB.center.x), 0);
                    AddContact(now, a, b, normal, bodyA.velocity - bodyB.velocity);
                    AddContact(now, b, a, -normal, bodyB.velocity - bodyA.velocity);
                }
            }
        }

        foreach (var contact in now)
            contact.Key.Item1.attachedRigidbody.SendMessage(touching.ContainsKey(contact.Key) ? "OnCollisionStay2D" : "OnCollisionEnter2D", contact.Value,
                SendMessageOptions.DontRequireReceiver);
        foreach (var contact in touching.Keys)
            if (contact.Item1 != null && contact.Item1.attachedRigidbody != null && !now.ContainsKey(contact))
                contact.Item1.attachedRigidbody.SendMessage("OnCollisionExit2D", new Collision2D(contact.Item2, new ContactPoint2D[0]), SendMessageOptions.DontRequireReceiver);
        touching = now;

        foreach (var (a, b) in triggers)
            Trigger(a, b, overlapping.Contains((a, b)) || overlapping.Contains((b, a)) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
        foreach (var (a, b) in overlapping)
            if (!triggers.Contains((a, b)) && !triggers.Contains((b, a)))
                Trigger(a, b, "OnTriggerExit2D");
        overlapping = triggers;
    }

    // Whether the boxes touch, and by how much they overlap in x and y.
    static bool Overlap(Bounds a, Bounds b, out float x, out float y)
    {
        x = Mathf.Min(a.max.x, b.max.x) - Mathf.Max(a.min.x, b.min.x);
        y = Mathf.Min(a.max.y, b.max.y) - Mathf.Max(a.min.y, b.min.y);
        return x > -ContactDistance && y > -ContactDistance;
    }

    // The collision of own's body with other this step, as own sees it.
    static void AddContact(Dictionary<(Collider2D, Collider2D), Collision2D> now, Collider2D own, Collider2D other, Vector2 normal, Vector2 relativeVelocity)
    {
        var contact = new ContactPoint2D(other.bounds.ClosestPoint(own.bounds.center), normal, other, own);
        now[(own, other)] = new Collision2D(other, new[] { contact }, relativeVelocity);
    }

    static void Trigger(Collider2D a, Collider2D b, string message)
    {
        foreach (var (receiver, other) in new[] { (a, b), (b, a) })
        {
            if (receiver == null)
                continue;
            receiver.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            var body = receiver.attachedRigidbody;
            if (body != null && body.gameObject != receiver.gameObject)
                body.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }
    }
}
