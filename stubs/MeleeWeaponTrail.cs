/*
 * Stand-in for the MeleeWeaponTrail engine asset script: a plain component that keeps whether it
 * emits, for how long, and the root it follows; it draws nothing.
 */
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
	public bool Emit;
	public float emitTime;
	public Transform root;
}
