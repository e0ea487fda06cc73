/*
 * Each LateUpdate, also in the editor, writes the source's world position, rotation and lossy
 * scale into this transform's local values.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CopyTransform : MonoBehaviour
{
	public Transform source;
	
	void LateUpdate ()
	{
		var t = transform;
		t.localPosition = source.position;
		t.localRotation = source.rotation;
		t.localScale = source.lossyScale;
	}
}
