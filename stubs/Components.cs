// Stand-in for the Unity engine: the built-in components and assets that the scripts use, each
// keeping its state and doing its plain work, without rendering or sound.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, float> _parameters = new Dictionary<int, float>();

        /// <summary>The same number for the same name in every run.</summary>
        public static int StringToHash(string name) => name.Aggregate(17, (hash, c) => unchecked(hash * 31 + c));

        public void SetBool(int id, bool value) => _parameters[id] = value ? 1f : 0f;
        public void SetFloat(int id, float value) => _parameters[id] = value;
        public void SetTrigger(int id) => _parameters[id] = 1f;
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    /// <summary>Plays nothing; it is playing until its clip's length has passed.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        private float? _playedAt;

        public bool isPlaying => _playedAt.HasValue && clip && Time.time - _playedAt.Value < clip.length;
        public void Play() => _playedAt = Time.time;
        public void Stop() => _playedAt = null;
    }

    public class Light : Behaviour
    {
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Sprite : Object
    {
        public Rect rect { get; internal set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public enum ParticleSystemRenderMode
    {
        Billboard = 0,
        Mesh = 4,
        None = 5
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode;
    }

    /// <summary>Emits nothing; it is alive until its duration has passed since it awoke.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 5f;
        [SerializeField] private float m_RateOverTime = 10f;
        private float _startedAt;

        private void Awake() => _startedAt = Time.time;

        public bool IsAlive() => Time.time - _startedAt < duration;
        public EmissionModule emission => new EmissionModule(this);

        /// <summary>Writes through to its system, as in Unity.</summary>
        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system) => _system = system;

            public MinMaxCurve rateOverTime
            {
                get => new MinMaxCurve(_system.m_RateOverTime);
                set => _system.m_RateOverTime = value.constant;
            }
        }

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) => this.constant = constant;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>Straight lines between its keys, held flat before the first and after the last.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0)
                return 0f;
            var next = Array.FindIndex(keys, k => k.time > time);
            if (next <= 0)
                return next == 0 ? keys[0].value : keys[^1].value;
            Keyframe a = keys[next - 1], b = keys[next];
            return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps the exposed parameters that are set on it.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            _parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _parameters.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Splines
{
    /// <summary>Straight lines through its knots, given in local space.</summary>
    public class SplineContainer : MonoBehaviour
    {
        public Vector3[] Knots;

        /// <summary>The world position at that share of the whole length.</summary>
        public Vector3 EvaluatePosition(float t)
        {
            var points = Knots.Select(transform.TransformPoint).ToArray();
            if (points.Length < 2)
                return points.FirstOrDefault();
            var left = Mathf.Clamp01(t) * Enumerable.Range(1, points.Length - 1).Sum(i => Vector3.Distance(points[i - 1], points[i]));
            for (var i = 1; i < points.Length; i++)
            {
                var length = Vector3.Distance(points[i - 1], points[i]);
                if (left <= length)
                    return Vector3.Lerp(points[i - 1], points[i], length > 0 ? left / length : 1f);
                left -= length;
            }

            return points[^1];
        }
    }
}
