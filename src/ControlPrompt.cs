using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A prompt with one child per control type, named after the control type's interface (e.g.
/// "KeyboardAndMouseProcessor"). The child of each type passed to SetUsed in a frame is shown for
/// that frame; with no call, every child is hidden.
/// </summary>
public class ControlPrompt : MonoBehaviour
{
    readonly HashSet<string> usedControlTypeNames = new HashSet<string>();

    public void SetUsed(Type controlType)
    {
        usedControlTypeNames.Add(controlType.Name);
    }

    void LateUpdate()
    {
        foreach (Transform child in transform)
        {
            bool show = usedControlTypeNames.Contains(child.name);
            if (child.gameObject.activeSelf != show)
                child.gameObject.SetActive(show);
        }
        usedControlTypeNames.Clear();
    }
}
