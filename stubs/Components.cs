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
        /// <summary>The enabled Camera on the first active object tagged "MainCamera".</summary>
        public static Camera main =>
            GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c is object && c.enabled);

        /// <summary>Screen and world coordinates are the same here.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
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
    }

    public class BoxCollider2D : Collider2D
    {
    }

    public class CircleCollider2D : Collider2D
    {
    }

    /// <summary>What a collision message receives; the engine sends none.</summary>
    public class Collision2D
    {
    }

    /// <summary>The engine moves a non-kinematic body by velocity each fixed step (no gravity or collisions).</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;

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

    /// <summary>Playback state only. lastOneShot is a stand-in addition for observers.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public float pitch = 1f;

        [field: NonSerialized]
        public bool isPlaying { get; private set; }
        [field: NonSerialized]
        public AudioClip lastOneShot { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null)
            {
                lastOneShot = clip;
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
    }

    /// <summary>Nothing is animated: playing a state does nothing.</summary>
    public class Animator : Behaviour
    {
        public void Play(string stateName)
        {
        }
    }

    /// <summary>Nothing is emitted: Play and Stop do nothing.</summary>
    public class ParticleSystem : Component
    {
        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
