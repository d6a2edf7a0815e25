// Stand-in for UnityEngine's Application, Time, Debug and AsyncOperation: levels, storage paths and time come from StandIn.Engine.
using System;
using System.IO;
using StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        Android = 11
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Only isDone is offered here, while Unity's AsyncOperation also has progress and
        /// allowSceneActivation.
        /// </summary>
        public bool isDone { get; internal set; }
    }

    public static class Application
    {
        static string dataPath;

        public static RuntimePlatform platform => Engine.Platform;
        public static bool genuine => Engine.Genuine;
        public static string loadedLevelName => Engine.level;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        // The folder named by GAME_DATA_DIR, else a new folder under the temp folder.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(path))
                {
                    path = dataPath ?? (dataPath = Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N")));
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void LoadLevel(string name)
        {
            Engine.LoadLevel(name, false, false);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return Engine.LoadLevel(name, false, true);
        }

        public static void LoadLevelAdditive(string name)
        {
            Engine.LoadLevel(name, true, false);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            return Engine.LoadLevel(name, true, true);
        }

        public static void OpenURL(string url)
        {
            // Only logs the address, unlike Unity, which opens it.
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            // Only logs, unlike Unity, which closes the running player.
            Debug.Log("Quit");
        }

        // Writes an empty image file where the shot was asked for (a relative path is under persistentDataPath).
        public static void CaptureScreenshot(string filename)
        {
            Debug.Log("CaptureScreenshot: " + filename);
            File.WriteAllBytes(Path.Combine(persistentDataPath, filename), new byte[0]);
        }
    }

    public static class Time
    {
        public static float deltaTime => Engine.inFixedUpdate ? Engine.fixedDeltaTime : Engine.deltaTime;
        public static float time => Engine.time;
        public static float unscaledDeltaTime => Engine.unscaledDeltaTime;
        public static float unscaledTime => Engine.unscaledTime;
        public static float timeSinceLevelLoad => Engine.time - Engine.levelTime;
        public static int frameCount => Engine.frameCount;

        public static float timeScale
        {
            get { return Engine.timeScale; }
            set { Engine.timeScale = value; }
        }

        /// <summary>
        /// Read-only here, unlike Unity, where fixedDeltaTime can also be set.
        /// </summary>
        public static float fixedDeltaTime
        {
            get { return Engine.fixedDeltaTime; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write("" + message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Write("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Write("Error: " + exception);
        }

        static void Write(string line)
        {
            lock (Engine.Log)
            {
                Engine.Log.Add(line);
                Console.WriteLine(line);
            }
        }
    }
}
