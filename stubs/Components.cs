// Stand-in for Unity's built-in components and assets: Camera, 2D physics (Physics2D, Collider2D,
// BoxCollider2D, CircleCollider2D, Collision2D, Rigidbody2D), audio (AudioSource, AudioClip),
// renderers (Renderer, SpriteRenderer, MeshRenderer, Sprite, TextMesh), Animator, ParticleSystem
// and CanvasGroup. They hold state only; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The enabled Camera on the first active object tagged "MainCamera".</summary>
        public static Camera main =>
            GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c is object && c.enabled);

        /// <summary>Screen and world coordinates are the same here.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }

    /// <summary>Colliders are points: only their object's position counts.</summary>
    public static class Physics2D
    {
        /// <summary>Enabled colliders on active objects whose position lies within radius of point.</summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) =>
            Colliders().Where(c => ((Vector2)c.transform.position - point).sqrMagnitude <= radius * radius).ToArray();

        /// <summary>The nearest enabled collider whose object lies within half a unit of point, or null.</summary>
        public static Collider2D OverlapPoint(Vector2 point) =>
            Colliders().Where(c => Vector2.Distance(c.transform.position, point) <= 0.5f)
                .OrderBy(c => Vector2.Distance(c.transform.position, point)).FirstOrDefault();

        static IEnumerable<Collider2D> Colliders() =>
            Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled);
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    /// <summary>What a collision message receives: the other collider and its object.</summary>
    public class Collision2D
    {
        public Collision2D(Collider2D collider)
        {
            this.collider = collider;
        }

        public Collider2D collider { get; }
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
    }

    /// <summary>The engine moves a simulated, non-kinematic body by velocity each fixed step (no gravity or collisions).</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
        public bool simulated = true;
        public float gravityScale = 1f;

        public void WakeUp()
        {
        }
    }

    public class AudioClip : Object
    {
        /// <summary>Stand-in addition: a named clip lasting length seconds.</summary>
        public AudioClip(string name, float length)
        {
            objectName = name;
            this.length = length;
        }

        public float length { get; }
    }

    /// <summary>Playback state only. lastOneShot and oneShotCount are stand-in additions for observers.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public bool loop;
        public float pitch = 1f;
        public float volume = 1f;

        [field: NonSerialized]
        public bool isPlaying { get; private set; }
        [field: NonSerialized]
        public AudioClip lastOneShot { get; private set; }
        [field: NonSerialized]
        public int oneShotCount { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null)
            {
                lastOneShot = clip;
                oneShotCount++;
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Sprite : Object
    {
        /// <summary>Stand-in addition: a sprite known by its name.</summary>
        public Sprite(string name)
        {
            objectName = name;
        }
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    /// <summary>Keeps the state last played (currentState is a stand-in addition) and the parameters set.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized]
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        [field: NonSerialized]
        public string currentState { get; private set; }

        public void Play(string stateName) => currentState = stateName;
        public void Play(string stateName, int layer) => currentState = stateName;
        public void SetTrigger(string name) => parameters[name] = true;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object value) && value is bool b && b;
    }

    public class ParticleSystem : Component
    {
        [field: NonSerialized]
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
