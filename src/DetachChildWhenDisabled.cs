using UnityEngine;

/// <summary>
/// Detaches the first child when this object is disabled, and reattaches it when it is enabled again.
/// </summary>
public class DetachChildWhenDisabled : MonoBehaviour, UpdateWhenDisabledHelper.UpdatableEvenWhenDisabled
{
    /// <summary>
    /// Cached in Awake, so the child must exist when this object is created and later children are
    /// ignored.
    /// </summary>
    private Transform child;
    
    private void Awake()
    {
        child = transform.GetChild(0);
        // Registration is needed because Unity stops calling Update on inactive objects; it is
        // undone in OnDestroy.
        UpdateWhenDisabledHelper.SetUp(this);
    }
    
    public void UpdateEvenIfDisabled()
    {
        if (gameObject.activeInHierarchy)
        {
            // A child that already has a parent has been reattached, so this returns early and the
            // work is done once per change.
            if (child.parent != null)
                return;
            
            child.SetParent(transform, false);
            child.gameObject.SetActive(true);
        }
        else
        {
            if (child.parent == null)
                return;
            
            // The child is deactivated before detaching so it never shows as a free-standing
            // object.
            child.gameObject.SetActive(false);
            child.SetParent(null, false);
        }
    }
    
    private void OnDestroy()
    {
        UpdateWhenDisabledHelper.Remove(this);
    }
}
