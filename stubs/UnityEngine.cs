// Stand-in for the core of Unity's engine API that the game's scripts call (Unity is not on these
// machines): objects, components and their messages, the frame loop and scenes, math, time,
// prefs and logs. Engine is the stand-in's own part: example/ drives it as the Unity player would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool destroyed;

    public static implicit operator bool(Object o) => o != null && !o.destroyed;
    /// <summary>
    /// The object is removed at the timer step of the first Frame whose clock reaches t. With t 0
    /// it still gets the next frame's Update, unlike Unity, which destroys it at the end of the
    /// current frame.
    /// </summary>
    public static void Destroy(Object obj, float t = 0) => Engine.After(t, obj, () => Engine.Remove(obj));
    /// <summary>
    /// Only this object's components are copied, each shallowly, and not its children, unlike
    /// Unity, which copies the whole hierarchy.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => original.Clone(position, rotation);
    internal Object Copy() => (Object)MemberwiseClone();
    public override string ToString() => GetType().Name;
}

public class Component : Object
{
    public GameObject gameObject;
    internal bool awake;
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
}

public class Behaviour : Component
{
    bool on = true;
    public bool enabled
    {
        get => on;
        set
        {
            if (on == value) return;
            on = value;
            if (awake && gameObject.activeSelf) Engine.Send(this, value ? "OnEnable" : "OnDisable");
        }
    }
}

public class MonoBehaviour : Behaviour
{
    internal bool started;
    public void StartCoroutine(IEnumerator routine)
    {
        // Every later step waits one frame whatever the routine yields, unlike Unity, which
        // honours WaitForSeconds and other yield instructions.
        if (routine.MoveNext()) Engine.coroutines.Add((this, routine));
    }
    public void Invoke(string method, float time) => Engine.After(time, this, () => Engine.Send(this, method));
    public static void print(object message) => Debug.Log(message);
}

public class GameObject : Object
{
    public readonly Transform transform;
    readonly List<Component> components = new List<Component>();
    public bool activeSelf { get; private set; } = true;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public T AddComponent<T>() where T : Component, new() => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            if (!components.Any(r.type.IsInstanceOfType)) AddComponent(r.type);
        var c = (Component)Activator.CreateInstance(type);
        c.gameObject = this;
        c.name = name;
        components.Add(c);
        if (activeSelf && !Engine.building) Engine.Wake(c);
        return c;
    }

    internal void Detach(Component c) => components.Remove(c);
    public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    /// <summary>
    /// Inactive children are included, unlike Unity's GetComponentsInChildren, which skips them
    /// unless asked.
    /// </summary>
    public T[] GetComponentsInChildren<T>() =>
        components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

    /// <summary>
    /// Children keep their own state and scripts, unlike Unity, where deactivating a parent
    /// deactivates its whole hierarchy.
    /// </summary>
    public void SetActive(bool value)
    {
        if (activeSelf == value) return;
        activeSelf = value;
        if (Engine.building) return;
        foreach (var c in components.ToList())
            if (value) Engine.Wake(c);
            else if (c is Behaviour b && b.enabled) Engine.Send(c, "OnDisable");
    }

    public void SendMessage(string method, object value)
    {
        foreach (var c in components.ToList()) Engine.Send(c, method, value);
    }

    internal GameObject Clone(Vector3 position, Quaternion rotation)
    {
        var clone = new GameObject(name + "(Clone)");
        clone.transform.position = position;
        clone.transform.rotation = rotation;
        foreach (var c in components.Skip(1))
        {
            var copy = (Component)c.Copy();
            copy.gameObject = clone;
            copy.awake = false;
            clone.components.Add(copy);
            Engine.Wake(copy);
        }
        return clone;
    }
}

public class Transform : Component
{
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
    internal readonly List<Transform> children = new List<Transform>();
    public void SetParent(Transform parent) => parent.children.Add(this);
    public override string ToString() => "at " + position;
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class RequireComponent : Attribute
{
    public Type type;
    public RequireComponent(Type type) => this.type = type;
}
public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public class HideInInspector : Attribute { }
public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 up => new Vector3(0, 1, 0);
    public float this[int i] => i == 0 ? x : i == 1 ? y : z;
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    public static Vector3 MoveTowards(Vector3 from, Vector3 to, float step)
    {
        var gap = to - from;
        return gap.magnitude <= step ? to : from + gap * (step / gap.magnitude);
    }
    public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
}

public struct Quaternion
{
    public float x, y, z, w;
    public static Quaternion identity => new Quaternion { w = 1 };
}

public static class Mathf
{
    public static float Clamp01(float t) => Math.Clamp(t, 0, 1);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
}

public static class Random
{
    /// <summary>
    /// The result never reaches max, unlike Unity's float Range, which includes it. Engine.Start
    /// fixes the seed at 0.
    /// </summary>
    public static float Range(float min, float max) => min + (float)Engine.random.NextDouble() * (max - min);
    public static int Range(int min, int max) => Engine.random.Next(min, max);
}

public static class Time
{
    public static float deltaTime, time, timeScale = 1;
}

public static class Debug
{
    static string last;
    static int repeats;

    // Like the editor console's Collapse, a line logged again at once is counted, not repeated.
    public static void Log(object message)
    {
        var line = message?.ToString();
        if (line == last) { repeats++; return; }
        if (repeats > 0) Console.WriteLine($"  (the line above {repeats} more times)");
        repeats = 0;
        Console.WriteLine(last = line);
    }
    public static void LogException(Exception exception) => Log(exception.GetType().Name + ": " + exception.Message);
}

public static class PlayerPrefs
{
    internal static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
    public static int GetInt(string key) => ints.GetValueOrDefault(key);
    public static void SetInt(string key, int value) => ints[key] = value;
}

public static class Application
{
    public static void OpenURL(string url) => Debug.Log("open URL " + url);
    public static void Quit()
    {
        Debug.Log("quit");
        Engine.quit = true;
    }
}

public static class AudioListener
{
    public static float volume = 1;
}

public class AsyncOperation
{
    public bool allowSceneActivation = true;
    internal int scene;
}

public enum KeyCode { UpArrow, DownArrow, LeftArrow, RightArrow }

/// <summary>The Unity player's part: build list, scene loads, the frame loop and the keyboard.</summary>
public static class Engine
{
    public static readonly List<GameObject> objects = new List<GameObject>();
    public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
    public static bool quit;
    internal static bool building;
    internal static System.Random random;
    internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
    static readonly List<(float time, Object owner, Action action)> timers = new List<(float, Object, Action)>();
    internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
    internal static (string name, Action build)[] scenes;
    internal static int active;

    /// <summary>Launches the game: a fresh player with this build list, at its first scene.</summary>
    public static void Start(params (string name, Action build)[] buildList)
    {
        scenes = buildList;
        PlayerPrefs.ints.Clear();
        keys.Clear();
        loads.Clear();
        quit = false;
        random = new System.Random(0);
        Time.time = 0;
        Time.timeScale = AudioListener.volume = 1;
        Load(0);
    }

    static void Load(int index)
    {
        foreach (var g in objects.ToList()) Remove(g);
        coroutines.Clear();
        timers.Clear();
        AI.NavMesh.areas.Clear();
        active = index;
        building = true;
        scenes[index].build();
        building = false;
        foreach (var g in objects.ToList())
            if (g.activeSelf)
                foreach (var c in g.GetComponents<Component>()) Wake(c);
    }

    public static GameObject Find(string name) => objects.FirstOrDefault(g => g.name == name);

    internal static IEnumerable<T> Live<T>() => objects.Where(g => g.activeSelf).SelectMany(g => g.GetComponents<T>());

    static bool Alive(Behaviour b) => b && b.enabled && b.gameObject.activeSelf;

    /// <summary>One frame of 1/60 s: Start, Update, coroutines, timers, then a pending scene load.</summary>
    public static void Frame()
    {
        // The frame is a fixed 1/60 s scaled by timeScale, unlike Unity, which measures the real
        // frame.
        Time.deltaTime = Time.timeScale / 60;
        Time.time += Time.deltaTime;
        var live = Live<Behaviour>().ToList();
        foreach (var b in live.OfType<MonoBehaviour>().Where(b => !b.started && Alive(b)))
        {
            b.started = true;
            Send(b, "Start");
        }
        foreach (var b in live.Where(Alive)) Send(b, "Update");
        foreach (var c in coroutines.ToList())
            if (!Alive(c.owner) || !c.routine.MoveNext()) coroutines.Remove(c);
        foreach (var t in timers.Where(t => t.time <= Time.time).ToList())
        {
            timers.Remove(t);
            if (t.owner) t.action();
        }
        // Loads are taken in order: one held by allowSceneActivation holds back those after it.
        var load = loads.FirstOrDefault();
        if (load == null || !load.allowSceneActivation) return;
        loads.Remove(load);
        Load(load.scene);
    }

    internal static void After(float time, Object owner, Action action) => timers.Add((Time.time + time, owner, action));

    internal static void Wake(Component c)
    {
        if (!c.awake)
        {
            c.awake = true;
            Send(c, "Awake");
        }
        if (c is Behaviour b && b.enabled) Send(c, "OnEnable");
    }

    internal static void Send(Component c, string method, params object[] args)
    {
        try
        {
            c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, args);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
    }

    internal static void Remove(Object obj)
    {
        if (obj is GameObject g)
        {
            objects.Remove(g);
            foreach (var c in g.GetComponents<Component>()) Remove(c);
        }
        else if (obj is Component c)
        {
            if (c is Behaviour b && b.enabled && c.awake && c.gameObject.activeSelf) Send(c, "OnDisable");
            c.gameObject.Detach(c);
        }
        obj.destroyed = true;
    }
}
