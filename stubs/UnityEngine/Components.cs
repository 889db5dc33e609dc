// Stand-in for the Unity engine: plain components and assets that only hold what scripts set. Headless, no rendering.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public int cullingMask = -1;
        public float fieldOfView = 60f;

        // The first camera on an active object tagged or named MainCamera.
        public static Camera main => Engine.objects.Find(go => !go.destroyed && go.activeInHierarchy
            && (go.tag == "MainCamera" || go.name == "MainCamera") && go.GetComponent<Camera>() != null)?.GetComponent<Camera>();
    }

    public enum LightShadows
    {
        None,
        Hard,
        Soft,
    }

    public class Light : Behaviour
    {
        public LightShadows shadows;
    }

    public class Renderer : Component
    {
        public bool receiveShadows = true;
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Play() => isPlaying = true;
        public void Play(bool withChildren) => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;

        // Trigger names in the order they were set, for a host to read.
        public List<string> triggers { get; } = new List<string>();

        public void SetTrigger(string name) => triggers.Add(name);
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        internal byte[] bytes;
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public string text;
    }
}
