// Stand-in for the Unity engine: simulated clock, key input and the host's Simulation entry that runs frames. Headless, no rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        // Scaled and unscaled clocks of the simulated frame loop (never the wall clock).
        internal static double now, real;

        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;

        public static float time => (float)now;
        public static float realtimeSinceStartup => (float)real;
    }

    public enum KeyCode
    {
        Escape,
    }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    // The stand-in's entry for the host program and tests.
    public static class Simulation
    {
        public static void Run(float seconds, float frameTime = 1f / 60f)
        {
            int frames = (int)Math.Ceiling(seconds / frameTime - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Frame(frameTime);
            }
        }

        // One frame: clocks, Start, physics, Update, coroutines, then destroyed objects removed.
        public static void Frame(float frameTime = 1f / 60f)
        {
            Engine.frame++;
            Input.down = Input.pressed;
            Input.pressed = new HashSet<KeyCode>();
            Time.unscaledDeltaTime = frameTime;
            Time.deltaTime = frameTime * Time.timeScale;
            Time.now += Time.deltaTime;
            Time.real += frameTime;
            Engine.StartScripts();
            Physics.Step();
            Engine.UpdateScripts();
            Engine.Resume();
            Engine.Flush();
        }

        public static void SendMessageToAll(string methodName, object value)
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                Array.ForEach(go.GetComponents<MonoBehaviour>(), s => Engine.Send(s, methodName, value));
            }
        }

        // The key reads as down during the next frame only.
        public static void PressKey(KeyCode key) => Input.pressed.Add(key);

        // Destroys every object at once and puts every clock, table and record back to its default.
        public static void Clear()
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                Engine.Mark(go);
                Engine.doomed.Add(go);
            }
            Engine.Flush();
            Engine.objects.Clear();
            Engine.scripts.Clear();
            Engine.routines.Clear();
            Time.now = Time.real = 0;
            Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1f;
            Input.down.Clear();
            Input.pressed.Clear();
            PlayerPrefs.DeleteAll();
            LayerMask.layers.Clear();
            Physics.gravity = Physics.DefaultGravity;
            Physics.touching.Clear();
            Application.platform = RuntimePlatform.LinuxPlayer;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.openedURLs.Clear();
            SystemInfo.processorCount = Environment.ProcessorCount;
            Social.localPlayerId = "local-player-0001";
            Social.localPlayerName = "LocalPlayer";
            Social.refuseSignIn = false;
            Social.reportedScores.Clear();
            Social.localUser = new SocialPlatforms.LocalUser();
            UnityEngine.Analytics.Analytics.events.Clear();
            AndroidJavaObject.installedPackages.Clear();
            Random.Reseed();
        }
    }
}
