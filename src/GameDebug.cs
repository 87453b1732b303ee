/*
 * Declares an empty MonoBehaviour component with no fields or behaviour.
 */
using Wellezo.Zdk;
using UnityEngine;

public class GameDebug : MonoBehaviour
{    
}
