using System;
using UnityEngine;

/// <summary>
/// Flags an object that other objects shouldn't explode on collision with.
/// </summary>
/// 
/// <remarks>
/// This class doesn't do anything - it's just a flag, read by the [[TriggerVelocity]] class.
/// </remarks>
public class DontExplodeOnCollisionWithMe : MonoBehaviour
{
}
