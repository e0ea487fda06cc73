using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Utility
{
    /// <summary>
    /// The starter edition's limits (no versus modes, only the starter weapons). In force unless a
    /// test lifts it.
    /// </summary>
    public static bool StarterEditionRestrictionsInEffect { get; set; } = true;

    /// <summary>
    /// The root "Permanent System" object of the scene that PermanentSystemLoader adds; null until it
    /// is loaded.
    /// </summary>
    public static Transform PermanentSystem
    {
        get
        {
            if (permanentSystem == null)
            {
                GameObject go = GameObject.Find("/" + PermanentSystemLoader.PermanentSystemSceneName);
                permanentSystem = go == null ? null : go.transform;
            }
            return permanentSystem;
        }
    }

    /// <summary>
    /// The in-game UI under the permanent system: the end-of-level screen and the in-game menu.
    /// </summary>
    public static Transform InGameUI
    {
        get { return PermanentSystem.Find("In-Game UI"); }
    }

    /// <summary>
    /// The camera that draws the permanent system's UI, or null before it is loaded.
    /// </summary>
    public static Camera UICamera
    {
        get
        {
            Transform permanentSystem = PermanentSystem;
            if (permanentSystem == null)
                return null;
            Transform uiCamera = permanentSystem.Find("UI Camera");
            return uiCamera == null ? null : uiCamera.GetComponent<Camera>();
        }
    }

    /// <summary>
    /// Camera.main, or the last camera that was main while there is none now.
    /// </summary>
    public static Camera LastMainCamera
    {
        get
        {
            Camera main = Camera.main;
            if (main != null)
                lastMainCamera = main;
            return lastMainCamera;
        }
    }

    public static bool UseTouchscreen
    {
        get { return Input.touchSupported; }
    }

    /// <summary>
    /// An Android device without a touchscreen.
    /// </summary>
    public static bool IsAndroidTV
    {
        get { return Application.platform == RuntimePlatform.Android && !Input.touchSupported; }
    }

    /// <summary>
    /// The colour an unavailable choice's caption flashes to.
    /// </summary>
    public static Color FlashingLabelColor
    {
        get { return new Color32(255, 64, 64, 255); }
    }

    private static Transform permanentSystem;
    private static Camera lastMainCamera;

    /// <summary>
    /// The layers of the players' characters and vehicles, one per team. Contacts on them never
    /// count as ground (CharacterControl2D).
    /// </summary>
    public static class Layers
    {
        public static int Team(int teamIndex)
        {
            return 12 + teamIndex;
        }

        public static int TeamVehicles(int teamIndex)
        {
            return 16 + teamIndex;
        }
    }

    /// <summary>
    /// The first object with that name below t at any depth, nearer levels first.
    /// </summary>
    public static Transform FindIncludingInChildren(this Transform t, string name)
    {
        Transform found = t.Find(name);
        if (found != null)
            return found;
        foreach (Transform child in t)
        {
            found = child.FindIncludingInChildren(name);
            if (found != null)
                return found;
        }
        return null;
    }

    public static T GetComponentInChildren<T>(Transform t, bool includeInactive)
    {
        return t.GetComponentInChildren<T>(includeInactive);
    }

    /// <summary>
    /// The components of t's object whose class derives from some closing of openGeneric, such as
    /// every RoleInput&lt;&gt;.
    /// </summary>
    public static IEnumerable<Component> GetComponentsOfOpenGenericClass(Transform t, Type openGeneric)
    {
        foreach (Component component in t.GetComponents<Component>())
        {
            for (Type type = component.GetType(); type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == openGeneric)
                {
                    yield return component;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The base classes, nearest first, then the interfaces.
    /// </summary>
    public static IEnumerable<Type> GetInterfacesAndBaseTypes(Type t)
    {
        for (Type type = t.BaseType; type != null; type = type.BaseType)
            yield return type;
        foreach (Type type in t.GetInterfaces())
            yield return type;
    }

    /// <summary>
    /// The items in a random order (Fisher-Yates with UnityEngine.Random).
    /// </summary>
    public static IEnumerable<T> Shuffle<T>(IEnumerable<T> source)
    {
        List<T> list = new List<T>(source);
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T swap = list[i];
            list[i] = list[j];
            list[j] = swap;
        }
        return list;
    }

    public static Vector3 NewVector3(Vector2 v, float z)
    {
        return new Vector3(v.x, v.y, z);
    }

    public static string ToInvariantString(int i)
    {
        return i.ToString(CultureInfo.InvariantCulture);
    }

    public static void SetLayerIncludingAllChildren(GameObject go, int layer)
    {
        SetLayerIncludingAllChildren(go.transform, layer);
    }

    public static void SetLayerIncludingAllChildren(Transform t, int layer)
    {
        t.gameObject.layer = layer;
        foreach (Transform child in t)
            SetLayerIncludingAllChildren(child, layer);
    }
}
