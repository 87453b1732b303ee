// Stands in for UnityEngine's device-facing statics: Screen and SystemInfo hold plain values of a
// headless machine; Random is Unity's Random on System.Random. Input is in Input.cs.
using System;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Headless"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        public static float value { get { return (float)generator.NextDouble(); } }

        // an int from min up to max, max excluded (min when max <= min)
        public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }

        // a float from min to max, both included
        public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
    }

    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }
}
