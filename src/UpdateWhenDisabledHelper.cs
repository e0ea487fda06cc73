using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls UpdateEvenIfDisabled every frame on the objects set up here, also while they are inactive,
/// from one hidden object that outlasts level loads.
/// </summary>
public class UpdateWhenDisabledHelper : MonoBehaviour
{
    public interface UpdatableEvenWhenDisabled
    {
        void UpdateEvenIfDisabled();
    }

    private static UpdateWhenDisabledHelper instance;
    private static List<UpdatableEvenWhenDisabled> updatables = new List<UpdatableEvenWhenDisabled>();

    public static void SetUp(UpdatableEvenWhenDisabled u)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("Update When Disabled Helper");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            instance = go.AddComponent<UpdateWhenDisabledHelper>();
        }
        updatables.Add(u);
    }

    public static void Remove(UpdatableEvenWhenDisabled u)
    {
        updatables.Remove(u);
    }

    private void Update()
    {
        // Backwards, so objects set up during an update (by an object it activates) wait for the
        // next frame.
        for (int i = updatables.Count - 1; i >= 0; i--)
            updatables[i].UpdateEvenIfDisabled();
    }
}
