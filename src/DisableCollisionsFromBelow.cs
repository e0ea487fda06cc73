using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Disables collisions on a [[MeshCollider]] from below. This has no effect if the collider is for a mesh that is
/// concave, or may be concave in the future.
/// </summary>
public class DisableCollisionsFromBelow : MonoBehaviour
{
    private void Start()
    {
        Transform t = transform;
        MeshCollider meshCollider = GetComponent<MeshCollider>();
        Mesh mesh = meshCollider.sharedMesh;

        // Get the mesh data.
        Vector3[] vertices = mesh.vertices;
        List<int> indices = new List<int>(mesh.triangles);

        // Walks backwards so RemoveRange does not shift the triangles still to be visited.
        for (int i = indices.Count - 3; i >= 0; i -= 3)
        {
            // Find the normal of the face.
            Vector3 v0 = t.TransformPoint(vertices[indices[i]]);
            Vector3 v1 = t.TransformPoint(vertices[indices[i + 1]]);
            Vector3 v2 = t.TransformPoint(vertices[indices[i + 2]]);

            // The winding order v2-v1 crossed with v0-v1 sets which side counts as below; swapping
            // the operands flips which faces are removed.
            Vector3 normal = Vector3.Cross(v2 - v1, v0 - v1);
            // Faces are tested in world space at Start, so a later rotation does not rebuild the
            // mesh.
            if (normal.y < 0)
                indices.RemoveRange(i, 3);
        }

        // Create a new mesh.
        Mesh newMesh = new Mesh ();

        newMesh.vertices = vertices;
        newMesh.triangles = indices.ToArray();

        // Keep the rigidbody's inertia from being recalculated for the new mesh.
        Rigidbody attachedRigidbody = meshCollider.attachedRigidbody;
        if (attachedRigidbody != null)
        {
            // Assigning the current values explicitly keeps them when sharedMesh changes; the
            // assignment must come before the mesh is swapped.
            attachedRigidbody.inertiaTensor = attachedRigidbody.inertiaTensor;
            attachedRigidbody.inertiaTensorRotation = attachedRigidbody.inertiaTensorRotation;
            meshCollider.sharedMesh = newMesh;
        }
        else
        {
            meshCollider.sharedMesh = newMesh;
        }
    }
}
