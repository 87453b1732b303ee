// Stands in for UnityEngine.Time: the frame clock that HostLoop.RunFrame advances by a fixed step.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 1f / 30f;
        static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float fixedTime { get; private set; }
        /// <summary>
        /// This has a private setter here; Unity lets scripts set fixedDeltaTime.
        /// </summary>
        public static float fixedDeltaTime { get; private set; } = Step;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int captureFramerate { get; set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

        internal static void Advance()
        {
            frameCount++;
            deltaTime = (captureFramerate > 0 ? 1f / captureFramerate : Step) * timeScale;
            time += deltaTime;
            fixedTime = time;
        }
    }
}
