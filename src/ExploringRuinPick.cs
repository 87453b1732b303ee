/*
 * Marks a ruin pick and exposes the object that holds its avatar.
 */
using UnityEngine;

public class ExploringRuinPick : MonoBehaviour
{
    public GameObject AvatarContainer;
}
