/*
 * Activates the assigned object each time this object's Button raises Pressed.
 */
using UnityEngine;

public class ActivateSomethingOnButtonPress : MonoBehaviour
{
    public GameObject toActivate;

    void Awake()
    {
        GetComponent<Button>().Pressed += () => toActivate.SetActive(true);
    }
}
