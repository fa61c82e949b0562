// Stand-in for the Unity engine: what the scripts call, plus Application's levels, RunFrame and isIdle for the host.
using System.Collections;
using System.Reflection;

namespace UnityEngine;

public class SerializeField : Attribute {}
public enum SendMessageOptions { DontRequireReceiver }
public struct Vector3 {}
public struct Quaternion {}

public static class Debug {
    public static void Log(object message) => Console.WriteLine(message);
}

public class Object {
    /// <summary>
    /// Position and rotation are ignored in this stub, unlike Unity, which places the clone there.
    /// Any Object that is not a GameObject throws on the cast, whereas Unity clones it.
    /// </summary>
    public static Object Instantiate(Object obj, Vector3 position, Quaternion rotation) {
        var original = (GameObject)obj;
        var copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
        foreach (var component in original.components) copy.Add((Component)component.MemberwiseClone());
        foreach (var child in original.transform.children) ((GameObject)Instantiate(child.gameObject, position, rotation)).transform.SetParent(copy.transform);
        return copy;
    }
    // Takes effect at the end of the frame.
    public static void Destroy(Object obj) => Application.destroyed.Add((GameObject)obj);
}

public class Component : Object {
    public GameObject gameObject;
}

public class Transform : Component {
    public Transform parent;
    internal List<Transform> children = new();
    public Vector3 position;
    public Quaternion rotation;
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public void SetParent(Transform newParent) {
        parent?.children.Remove(this);
        (parent = newParent)?.children.Add(this);
    }
}

public class GameObject : Object {
    public string name, tag;
    public bool activeSelf = true;
    public Transform transform;
    internal List<Component> components = new();
    public GameObject(string name) {
        this.name = name;
        transform = new Transform { gameObject = this };
        Application.scene.Add(this);
    }
    public void SetActive(bool value) => activeSelf = value;
    public T AddComponent<T>() where T : Component, new() => (T)Add(new T());
    internal Component Add(Component component) {
        component.gameObject = this;
        components.Add(component);
        (component as MonoBehaviour)?.Call("Awake");
        return component;
    }
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T GetComponentInChildren<T>() where T : class =>
        GetComponent<T>() ?? transform.children.Select(child => child.gameObject.GetComponentInChildren<T>()).FirstOrDefault(found => found != null);
    public void SendMessage(string methodName, object value, SendMessageOptions options) {
        foreach (var behaviour in components.OfType<MonoBehaviour>()) behaviour.Call(methodName, value);
    }
    /// <summary>
    /// This stub can return an inactive object, unlike Unity, which returns only an active
    /// GameObject with the tag.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag) => Application.scene.Find(obj => obj.tag == tag);
}

public class MonoBehaviour : Component {
    internal object Call(string methodName, params object[] args) =>
        GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    public void StartCoroutine(string methodName) {
        var routine = (IEnumerator)Call(methodName);
        if (routine.MoveNext()) Application.coroutines.Add(routine);
    }
    public static void print(object message) => Debug.Log(message);
}

public class WaitForSeconds {
    internal DateTime end;
    public WaitForSeconds(float seconds) => end = DateTime.Now.AddSeconds(seconds);
}

// A real HTTP GET through the platform's default proxy (http_proxy), started at once.
public class WWW {
    public string text, error;
    readonly Task request;
    public WWW(string url) => request = Get(url);
    async Task Get(string url) {
        try {
            var reply = await new HttpClient().GetAsync(url);
            text = await reply.Content.ReadAsStringAsync();
            if (!reply.IsSuccessStatusCode) error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
        }
        catch (Exception e) {
            error = e.Message;
        }
    }
    public bool isDone => request.IsCompleted;
}

public static class Application {
    public static Dictionary<string, Action> levels = new();
    internal static List<GameObject> scene = new(), destroyed = new();
    internal static List<IEnumerator> coroutines = new();
    static HashSet<MonoBehaviour> started = new();
    static string level;

    // Loads the level at the end of the frame.
    public static void LoadLevel(string name) => level = name;

    static List<MonoBehaviour> Behaviours() =>
        scene.Where(obj => obj.activeSelf).SelectMany(obj => obj.components.OfType<MonoBehaviour>()).ToList();

    public static bool isIdle => level == null && coroutines.Count == 0 && Behaviours().All(started.Contains);

    public static void RunFrame() {
        var waiting = coroutines.ToList();
        foreach (var behaviour in Behaviours()) {
            if (started.Add(behaviour)) behaviour.Call("Start");
            behaviour.Call("Update");
        }
        foreach (var routine in waiting) {
            if (Ready(routine.Current) && !routine.MoveNext()) coroutines.Remove(routine);
        }
        foreach (var obj in destroyed) {
            obj.transform.SetParent(null);
            scene.Remove(obj);
        }
        destroyed.Clear();
        if (level != null) {
            scene.Clear();
            levels[level]();
            level = null;
        }
    }

    static bool Ready(object wait) => wait switch {
        WWW www => www.isDone,
        WaitForSeconds seconds => DateTime.Now >= seconds.end,
        _ => true
    };
}
