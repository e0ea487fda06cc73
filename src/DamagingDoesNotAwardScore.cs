/*
 * An empty marker component; DamageOtherOnCollision gives no score credit for damaging objects
 * that carry it.
 */
using UnityEngine;

public class DamagingDoesNotAwardScore : MonoBehaviour {}
