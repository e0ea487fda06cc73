using System;
using UnityEngine;

/// <summary>
/// A prompt with one child per control type, named after the control type's interface (e.g.
/// "KeyboardAndMouseProcessor"). The child of the type passed to SetUsed is shown for that frame;
/// with no call, every child is hidden.
/// </summary>
public class ControlPrompt : MonoBehaviour
{
    Type usedControlType;

    public void SetUsed(Type controlType)
    {
        usedControlType = controlType;
    }

    void LateUpdate()
    {
        foreach (Transform child in transform)
        {
            bool show = usedControlType != null && child.name == usedControlType.Name;
            if (child.gameObject.activeSelf != show)
                child.gameObject.SetActive(show);
        }
        usedControlType = null;
    }
}
