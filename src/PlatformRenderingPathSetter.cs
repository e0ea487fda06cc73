/*
 * Switches the attached camera to vertex-lit rendering at start, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PlatformRenderingPathSetter : MonoBehaviour {
    void Start() {
        var camera = GetComponent<Camera>();
        camera.renderingPath = RenderingPath.VertexLit;
    }
}
