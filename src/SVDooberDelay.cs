/*
 * Holds extra seconds that SVDoober's Start adds to its pause before flying.
 */
using UnityEngine;

[RequireComponent(typeof(SVDoober))]
public class SVDooberDelay : MonoBehaviour
{
	public float Delay;
}
