// Stand-in for Unity's built-in components (UnityEngine is a whole engine and is not rebuilt here):
// cameras and rays, box colliders, renderers with material colours, animators, particle systems, and
// audio as a device that keeps what it was told to play. Nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float depth;
        public float fieldOfView = 60;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The active, enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera")) {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float h = Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2);
            Vector3 dir = new Vector3((position.x / Screen.width * 2 - 1) * h * aspect, (position.y / Screen.height * 2 - 1) * h, 1);
            // In this stub the ray starts at the camera's own position; Unity starts it on the
            // near clip plane.
            return new Ray(transform.position, transform.rotation * dir);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        /// <summary>The nearest enabled BoxCollider of an active object on the ray, as an axis-aligned box.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            Vector3 d = direction.normalized;
            float nearest = maxDistance;
            foreach (GameObject go in StandIn.Objects) {
                if (!go.activeInHierarchy) continue;
                foreach (BoxCollider box in go.GetComponents<BoxCollider>()) {
                    if (!box.enabled) continue;
                    // This stub ignores rotation: the box is tested as axis-aligned around its
                    // transformed centre, with half-extents of lossyScale times size, while Unity
                    // tests the box in its own orientation and also tests other collider types.
                    Vector3 c = box.transform.TransformPoint(box.center), s = Vector3.Scale(box.transform.lossyScale, box.size) / 2;
                    // Because near starts at 0, a ray that begins inside a box hits it at distance
                    // 0 in this stub; Unity does not detect a collider that contains the ray's
                    // origin.
                    float near = 0, far = float.MaxValue;
                    bool miss = false;
                    for (int axis = 0; axis < 3 && !miss; axis++) {
                        float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
                        float v = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                        float lo = (axis == 0 ? c.x - Math.Abs(s.x) : axis == 1 ? c.y - Math.Abs(s.y) : c.z - Math.Abs(s.z));
                        float hi = (axis == 0 ? c.x + Math.Abs(s.x) : axis == 1 ? c.y + Math.Abs(s.y) : c.z + Math.Abs(s.z));
                        if (Math.Abs(v) < 1e-7f) { miss = o < lo || o > hi; continue; }
                        float t1 = (lo - o) / v, t2 = (hi - o) / v;
                        near = Math.Max(near, Math.Min(t1, t2));
                        far = Math.Min(far, Math.Max(t1, t2));
                        miss = near > far;
                    }
                    if (!miss && near <= nearest) {
                        nearest = near;
                        hit = new RaycastHit { collider = box, point = origin + d * near, distance = near };
                    }
                }
            }
            return hit.collider != null;
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] Material own;

        /// <summary>This renderer's own copy of its material, made on first use, as in Unity.</summary>
        public Material material
        {
            get {
                if (own == null) own = sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                return own;
            }
            set { own = sharedMaterial = value; }
        }
        internal override void OnHostCloned(Component original) { sharedMaterial = ((Renderer)original).sharedMaterial; }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class Animator : Behaviour
    {
        /// <summary>The triggers set so far, last one last (stand-in only).</summary>
        public readonly List<string> triggers = new List<string>();
        public void SetTrigger(string name) { triggers.Add(name); }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1;
        public bool playOnAwake = true;
        public bool enableEmission = true;
        [NonSerialized] float stopAt = -1;

        public bool isPlaying { get { return stopAt > Time.time; } }
        public void Play(bool withChildren)
        {
            stopAt = Time.time + duration;
            if (withChildren) foreach (ParticleSystem p in Children()) p.Play(false);
        }
        public void Stop(bool withChildren)
        {
            stopAt = -1;
            if (withChildren) foreach (ParticleSystem p in Children()) p.Stop(false);
        }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            if (isPlaying) return true;
            if (withChildren) foreach (ParticleSystem p in Children()) if (p.isPlaying) return true;
            return false;
        }
        IEnumerable<ParticleSystem> Children()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) yield return p;
        }
        internal override void OnHostEnable() { if (playOnAwake) Play(false); }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        [NonSerialized] bool playing;
        /// <summary>The names of the clips it was told to play, in order (stand-in only: nothing is heard).</summary>
        public readonly List<string> played = new List<string>();

        /// <summary>
        /// In this stub isPlaying is true only for a looping clip that was started; Unity also
        /// reports a non-looping Play as playing until its clip ends.
        /// </summary>
        public bool isPlaying { get { return playing && clip != null && loop; } }
        public void Play() { playing = true; if (clip != null) played.Add(clip.name); }
        public void PlayOneShot(AudioClip oneShot) { PlayOneShot(oneShot, 1); }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { if (oneShot != null) played.Add(oneShot.name); }
    }

    public class Sprite : Object
    {
        public Rect textureRect { get; set; }
    }

    public class Font : Object { }
}
