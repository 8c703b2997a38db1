// Stand-in for Unity's Time, Debug, Application and SceneManager: the clock of the frames the host
// plays, logs kept in Host.Logs, quit and scene loads recorded.
using System;
using UnityStandIn;

namespace UnityEngine
{
    public enum LogType { Error, Warning, Log, Exception }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        /// <summary>
        /// This stub fixes the step at 0.02 and gives it no setter; Unity's default is also 0.02,
        /// but there the value can be set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;

        internal static void ResetClock()
        {
            deltaTime = unscaledDeltaTime = time = 0f;
            frameCount = 0;
        }
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = deltaTime = dt;
            time += deltaTime; realtimeSinceStartup += dt;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// This stub drops the context object, whereas Unity uses it to link the console entry to
        /// that object.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context)
            => Write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}");
        static void Write(LogType type, object message)
        {
            Host.Logs.Add((type, message?.ToString() ?? "Null"));
        }
    }

    public static class Application
    {
        public static bool isPlaying { get; internal set; }
        public static void Quit() => Host.QuitRequested = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            if (!Host.BuildScenes.Contains(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            Host.LoadedScenes.Add(sceneName);
        }
    }
}
