// Stand-in for UnityEngine.Time: frame times advanced by EngineHost.Step.
namespace UnityEngine
{
    public class Time
    {
        static float s_TimeScale = 1f;

        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup => unscaledTime;   // frames are stepped, not timed by the clock
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = value < 0f ? 0f : value;
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // Unity caps deltaTime at Time.maximumDeltaTime, but this stub does not, so deltaTime
            // is always dt times the current timeScale. For example, a 0.5 s step at timeScale 2
            // gives deltaTime 1.0, and time advances by that full amount.
            deltaTime = dt * s_TimeScale;
            unscaledTime += dt;
            time += deltaTime;
        }

        internal static void Reset()
        {
            s_TimeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
            frameCount = 0;
        }
    }
}
