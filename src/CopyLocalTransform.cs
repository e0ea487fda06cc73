using UnityEngine;

public class CopyLocalTransform : MonoBehaviour
{
	public Transform source;

	//Using Update instead of FixedUpdate interacted incorrectly with control slot highlighting.
	void FixedUpdate ()
	{
		var s = source;
		var t = transform;
		// Local values are copied, so this object follows the source only when their parents
		// match.
		t.localPosition = s.localPosition;
		t.localRotation = s.localRotation;
	}
}
