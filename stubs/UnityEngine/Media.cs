// Stand-in for the Unity engine (5.x API): art, sound and animation. No renderer and no mixer:
// loading art by URL gives a blank placeholder named after what was asked for, a frame later;
// an animation plays for its clip's length (none: one frame) and records what was played.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width = 1, height = 1;
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { name = texture.name, texture = texture, rect = rect };
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour, EngineHost.ITicking, EngineHost.IShows
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public bool isPlaying { get; private set; }
        float left;
        int shownOneShots;
        /// <summary>Every clip played with PlayOneShot, in order.</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        /// <summary>The playing clip, mute, and the one-shots played since the previous dump.</summary>
        string EngineHost.IShows.Shows()
        {
            string shows = (isPlaying ? " clip=" + clip.name + (loop ? " loop" : "") : "") + (mute ? " mute" : "");
            if (oneShots.Count > shownOneShots) shows += " oneShots=" + string.Join(",", oneShots.Skip(shownOneShots).Select(c => c.name));
            shownOneShots = oneShots.Count;
            return shows;
        }

        public void Play() { isPlaying = clip != null; left = clip == null ? 0 : clip.length; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { oneShots.Add(clip); }

        void EngineHost.ITicking.Tick(float dt)
        {
            if (!isPlaying || loop) return;
            left -= dt;
            if (left <= 0) isPlaying = false;
        }
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class Animation : Behaviour, EngineHost.ITicking
    {
        public AnimationClip clip;
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        string current;
        float left;
        /// <summary>Every clip name played, in order.</summary>
        public readonly List<string> played = new List<string>();

        public bool isPlaying { get { return current != null; } }
        public void AddClip(AnimationClip clip, string newName) { clips[newName] = clip; }
        public AnimationClip GetClip(string name) { clips.TryGetValue(name, out AnimationClip c); return c; }

        public bool Play() { return Play(clip != null ? clip.name ?? "" : ""); }
        public bool Play(string animation)
        {
            AnimationClip c = GetClip(animation) ?? (clip != null && (clip.name ?? "") == animation ? clip : null);
            current = animation;
            left = c == null ? 0 : c.length;
            played.Add(animation);
            return true;
        }
        public void Stop() { current = null; }

        void EngineHost.ITicking.Tick(float dt)
        {
            if (current == null) return;
            left -= dt;
            if (left <= 0) current = null;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) { return state == name; }
    }

    public class Animator : Behaviour
    {
        /// <summary>Every trigger set, in order; the host calls the animation's event methods itself.</summary>
        public readonly List<string> triggers = new List<string>();
        /// <summary>The state the host says the animator is in.</summary>
        public string state = "";

        public void SetTrigger(string name) { triggers.Add(name); }
        public bool IsInTransition(int layerIndex) { return false; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { state = state }; }
    }

    public class AssetBundle : Object
    {
        public T LoadAsset<T>(string name) where T : Object
        {
            T asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = name;
            return asset;
        }
    }

    /// <summary>Loads by URL: done one frame after it was made, with blank placeholders named after the URL.</summary>
    public class WWW : CustomYieldInstruction
    {
        readonly int frame = Time.frameCount;
        public readonly string url;
        public WWW(string url) { this.url = url; }
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public bool isDone { get { return Time.frameCount > frame; } }
        public override bool keepWaiting { get { return !isDone; } }
        public Texture2D texture { get { return new Texture2D { name = url }; } }
        public AssetBundle assetBundle { get { return new AssetBundle { name = url }; } }
        public AudioClip GetAudioClip() { return new AudioClip { name = url }; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
