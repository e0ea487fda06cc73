/*
 * Enabling any instance deactivates the game objects of every other instance, through a shared
 * static list that Awake fills and OnDestroy empties.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivateExclusively : MonoBehaviour {
    static List<ActivateExclusively> instances = new List<ActivateExclusively>();

    void Awake() {
        instances.Add(this);
    }

    void OnEnable() {
        foreach (var instance in instances) {
            instance.gameObject.SetActive(instance == this);
        }
    }

    void OnDestroy() {
        instances.Remove(this);
    }
}
