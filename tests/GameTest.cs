using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts as a fresh run of the game would: no objects, and the statics of the game and of the
// stand-ins back at the values they had before the first test (the engine keeps no state between two runs).
public abstract class GameTest : IDisposable
{
    static readonly List<(FieldInfo field, object value, bool empty)> initial = new List<(FieldInfo, object, bool)>();

    static GameTest()
    {
        foreach (var type in typeof(Player).Assembly.GetTypes().Concat(typeof(EngineLoop).Assembly.GetTypes()))
        {
            // A type with a static constructor of its own builds fixed tables there, or needs a loaded scene.
            if (type.IsGenericTypeDefinition || (type.TypeInitializer != null && !type.Attributes.HasFlag(TypeAttributes.BeforeFieldInit)))
                continue;
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!field.IsLiteral)
                {
                    var value = field.GetValue(null);
                    var empty = Equals(value?.GetType().GetProperty("Count")?.GetValue(value), 0);
                    initial.Add((field, value is Array array ? array.Clone() : value, empty));
                }
        }
    }

    // Empty collections are made anew (or emptied where the field is read-only), arrays get their first elements back.
    protected GameTest()
    {
        EngineLoop.Reset();
        foreach (var (field, value, empty) in initial)
        {
            if (value is Array array)
            {
                if (field.IsInitOnly)
                    Array.Copy(array, (Array)field.GetValue(null), array.Length);
                else
                    field.SetValue(null, array.Clone());
            }
            else if (empty && field.IsInitOnly)
                value.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(value, null);
            else if (empty && value.GetType().GetConstructor(Type.EmptyTypes) != null)
                field.SetValue(null, Activator.CreateInstance(value.GetType()));
            else if (!field.IsInitOnly)
                field.SetValue(null, value);
        }
        Application.persistentDataPath = System.IO.Directory.CreateTempSubdirectory().FullName;
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }

    // Where the camera shows a world point, in pixels from the screen's lower left corner (z: the distance in front).
    protected static Vector3 ScreenPoint(Camera camera, Vector3 world)
    {
        var viewport = camera.WorldToViewportPoint(world);
        return new Vector3(viewport.x * camera.pixelWidth, viewport.y * camera.pixelHeight, viewport.z);
    }
}
