// Stand-in for Unity's Time and Debug: the clock the host steps, and the console the log lines go to.
using UnityHost;

namespace UnityEngine
{
    public static class Time
    {
        public static float time
        {
            get { return Engine.CurrentTime; }
        }

        public static float deltaTime
        {
            get { return Engine.DeltaTime; }
        }

        public static float realtimeSinceStartup
        {
            // This returns the host's stepped clock, the same as time, whereas Unity counts real
            // seconds regardless of time scale.
            get { return Engine.CurrentTime; }
        }

        public static int frameCount
        {
            get { return Engine.FrameCount; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Print(message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            Log(message);
        }

        public static void LogError(object message)
        {
            Log(message);
        }

        public static void LogException(System.Exception exception)
        {
            Engine.LogException(exception);
        }
    }
}
