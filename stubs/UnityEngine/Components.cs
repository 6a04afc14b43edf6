// Stand-in for the Unity engine (UnityEngine): the built-in components and assets that the scripts use (Camera,
// AudioSource, Animation, renderers, colliders, Material, Texture, Sprite, AssetBundle). Plain data, no rendering
// or sound. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unity's built-in components and assets as plain fields and flags: nothing renders, sounds or
    /// plays over time.
    /// </summary>
    public class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main
        {
            // Unlike Unity, this does not check that the camera is enabled, so a disabled camera
            // tagged MainCamera can still be returned.
            get { return Engine.FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera"); }
        }
    }

    public class GUILayer : Behaviour { }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        [NonSerialized] bool playing;

        public bool isPlaying { get { return playing; } }

        /// <summary>Plays only when the source is enabled and its object is active.</summary>
        public void Play()
        {
            // Only a flag is set: isPlaying stays true until Stop, while Unity clears it when the
            // clip ends.
            if (enabled && gameObject.activeInHierarchy) playing = true;
        }

        public void Stop() { playing = false; }
    }

    public class Animation : Behaviour
    {
        [NonSerialized] string playing;

        public bool isPlaying { get { return playing != null; } }

        public bool Play() { return Play("default"); }

        public bool Play(string animation)
        {
            // Always returns true, even for a clip the object lacks, and the clip never ends;
            // Unity returns false for a missing clip.
            playing = animation;
            return true;
        }

        public bool IsPlaying(string animation) { return playing == animation; }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float startWidth = 1f;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal float WorldRadius()
        {
            Vector3 s = transform.lossyScale;
            return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal Vector3 HalfSize()
        {
            Vector3 s = transform.lossyScale;
            return new Vector3(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2, Math.Abs(size.z * s.z) / 2);
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Never null here, unlike Unity, which gives null for an unknown shader name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }

        public Texture mainTexture { get; set; }

        public void SetColor(string property, Color color) { colors[property] = color; }

        public Color GetColor(string property)
        {
            Color c;
            return colors.TryGetValue(property, out c) ? c : Color.white;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object { }

    /// <summary>A bundle file is a text list of the names of its assets, one a line.</summary>
    public class AssetBundle : Object
    {
        HashSet<string> assetNames;
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            var names = File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0);
            return new AssetBundle { name = Path.GetFileNameWithoutExtension(path), assetNames = new HashSet<string>(names) };
        }

        /// <summary>The registered asset of that name when the bundle lists it and the type fits; one copy a bundle.</summary>
        public Object LoadAsset(string name, Type type)
        {
            Object asset;
            if (loaded.TryGetValue(name, out asset)) return asset;
            if (!assetNames.Contains(name)) return null;
            Object source = Engine.FindResourceNamed(name);
            if (source == null || !type.IsInstanceOfType(source)) return null;
            asset = Engine.CloneAsset(source);
            asset.name = source.name;
            loaded[name] = asset;
            return asset;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var asset in loaded.Values) Engine.DestroyNow(asset);
            loaded.Clear();
            destroyed = true;
        }
    }
}
