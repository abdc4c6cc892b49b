// Stand-in for the parts of Unity's modules that the game's scripts call (Unity is not on these
// machines): audio, animation, rendering, physics, navigation, UI and scene management. No audio,
// rendering or physics engine runs: each component keeps its state, and sounds are written out.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object { }
    public class Material : Object { }
    public class Sprite : Object { }
    public class Collision { }

    public class AudioSource : Behaviour
    {
        public float volume = 1, pitch = 1;
        public AudioClip clip;
        public bool loop;
        public void Play() => Debug.Log($"{name} plays {clip?.name}");
        public void PlayOneShot(AudioClip shot) => Debug.Log($"{name} plays {shot.name} once");
        public override string ToString() => $"AudioSource volume {volume} pitch {pitch} clip {clip?.name}";
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetFloat(string parameter, float value) => parameters[parameter] = value;
        public void SetBool(string parameter, bool value) => parameters[parameter] = value;
        public void SetTrigger(string parameter) => parameters[parameter] = "triggered";
        public override string ToString() => "Animator " + string.Join(" ", parameters.Select(p => $"{p.Key}={p.Value}"));
    }

    public class Renderer : Component
    {
        public Material material;
        public override string ToString() => "Renderer material " + material?.name;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public override string ToString() => "Rigidbody velocity " + velocity;
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 min => center - size * 0.5f;
        public Vector3 max => center + size * 0.5f;
        public Vector3 ClosestPoint(Vector3 p) =>
            new Vector3(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y), Math.Clamp(p.z, min.z, max.z));
        public bool Contains(Vector3 p) => Vector3.Distance(ClosestPoint(p), p) == 0;
    }

    /// <summary>A box: its bounds are size around the object's position plus center.</summary>
    public class Collider : Component
    {
        /// <summary>
        /// Unity's Collider has no center or size of its own; those belong to BoxCollider.
        /// </summary>
        public Vector3 center, size = new Vector3(1, 1, 1);
        public Bounds bounds => new Bounds(transform.position + center, size);
        public override string ToString() => "Collider " + bounds.min + "-" + bounds.max;
    }

    public class CharacterController : Collider
    {
        /// <summary>
        /// A plain field that code sets by hand, unlike Unity's read-only isGrounded, which Move
        /// updates.
        /// </summary>
        public bool isGrounded;
        public override string ToString() => base.ToString() + " grounded " + isGrounded;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>Casts against every active collider's bounds but those that hold the origin.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            foreach (var c in Engine.Live<Collider>())
            {
                var b = c.bounds;
                if (b.Contains(origin)) continue;
                // Distances are counted in lengths of direction, so they match Unity's only for a
                // unit direction; Unity normalises the direction.
                float near = 0, far = maxDistance;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (direction[i] == 0)
                    {
                        if (origin[i] < b.min[i] || origin[i] > b.max[i]) far = -1;
                        continue;
                    }
                    float t1 = (b.min[i] - origin[i]) / direction[i], t2 = (b.max[i] - origin[i]) / direction[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && (!hitInfo.collider || near < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = c, distance = near };
            }
            return hitInfo.collider;
        }
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        /// <summary>The loaded scene's walkable areas, as the baked navmesh would hold them.</summary>
        public static readonly List<Bounds> areas = new List<Bounds>();

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            // The first area within maxDistance wins, not the nearest, and areaMask is ignored,
            // unlike Unity, which returns the closest point on the allowed areas.
            foreach (var area in areas)
            {
                hit.position = area.ClosestPoint(sourcePosition);
                if (Vector3.Distance(hit.position, sourcePosition) <= maxDistance) return true;
            }
            return false;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public Vector3 destination;
        bool hasPath;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return hasPath = true;
        }

        void Update()
        {
            // The agent moves in a straight line at constant speed, whether or not the line stays
            // on the navmesh, unlike Unity's agent, which follows a path.
            if (hasPath) transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
        }

        public override string ToString() => $"NavMeshAgent speed {speed}" + (hasPath ? " destination " + destination : "");
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        public override string ToString() => $"Text \"{text}\"";
    }

    public class Image : Component
    {
        public float fillAmount = 1;
        public Sprite sprite;
        public override string ToString() => $"Image fill {fillAmount:F2} sprite {sprite?.name}";
    }

    public class Slider : Component
    {
        public float value;
        public override string ToString() => $"Slider {value}";
    }

    [RequireComponent(typeof(Image))]
    public class Button : Component
    {
        public Image image => GetComponent<Image>();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.scenes[Engine.active].name, buildIndex = Engine.active };
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(Array.FindIndex(Engine.scenes, s => s.name == sceneName));

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var operation = new AsyncOperation { scene = sceneBuildIndex };
            if (sceneBuildIndex >= 0 && sceneBuildIndex < Engine.scenes.Length) Engine.loads.Add(operation);
            else Debug.Log("that scene is not in the build list");
            return operation;
        }
    }
}
