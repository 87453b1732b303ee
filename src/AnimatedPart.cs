/*
 * One animated mesh part: its vertex indices, name and keyframe offset vectors.
 */
using UnityEngine;

[System.Serializable]
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
public class AnimatedPart
{
    public int[]     vertIndices;
    public string    name;
    public Vector3[]   keyframes;
}
