// Stand-in for the engine's Time: clocks that advance only as EngineLoop steps frames (and fixed steps inside them).
namespace UnityEngine
{
    public static class Time
    {
        static double now, unscaledNow, fixedNow, nextFixed, levelLoad;
        static float delta, unscaledDelta;
        static bool inFixedStep;

        // Inside FixedUpdate the engine reports the fixed step's time and length.
        public static float time
        {
            get { return (float)(inFixedStep ? fixedNow : now); }
        }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : delta; }
        }

        public static float fixedTime
        {
            get { return (float)fixedNow; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float unscaledDeltaTime
        {
            get { return unscaledDelta; }
        }

        public static float realtimeSinceStartup
        {
            // Here this is the sum of unscaled frame times, so it is still within a frame; in the
            // engine it is wall-clock time since startup and keeps moving.
            get { return (float)unscaledNow; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(now - levelLoad); }
        }

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        /// <summary>
        /// The frame time is used as given; the engine caps deltaTime at Time.maximumDeltaTime.
        /// </summary>
        internal static void BeginFrame(float frameTime)
        {
            frameCount++;
            unscaledDelta = frameTime;
            delta = frameTime * timeScale;
            unscaledNow += frameTime;
            now += delta;
        }

        // The next fixed step that scaled time has reached, if any.
        internal static bool NextFixedStep()
        {
            inFixedStep = nextFixed <= now + 1e-9;
            if (inFixedStep)
            {
                fixedNow = nextFixed;
                nextFixed += fixedDeltaTime;
            }
            return inFixedStep;
        }

        internal static void LevelLoaded()
        {
            levelLoad = now;
        }

        internal static void Reset()
        {
            now = unscaledNow = fixedNow = nextFixed = levelLoad = 0;
            delta = unscaledDelta = 0;
            inFixedStep = false;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
