// Stand-in for the Unity engine (UnityEngine), which no package registry serves: the player loop.
// It activates objects (Awake, OnEnable), and each Frame runs Start, FixedUpdate, body steps,
// trigger and collision messages, Update, coroutines and timers, one 0.02 s step at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
    public static class SceneRunner
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(float time, Action action)> timers = new List<(float, Action)>();
        static readonly HashSet<Behaviour> started = new HashSet<Behaviour>();
        static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Calls the most derived method of that name, as the engine does for its messages.</summary>
        public static void Send(Component target, string message, params object[] args)
        {
            // Only a method with exactly as many parameters as arguments is called here, while
            // Unity also calls a message method declared without its parameter, such as an
            // OnCollisionEnter2D with no argument.
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
                if (m != null)
                {
                    object result = m.Invoke(target, args);
                    if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
                    return;
                }
            }
        }

        static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.children.ToArray())
                foreach (GameObject go in Hierarchy(child.gameObject))
                    yield return go;
        }

        internal static void Wake(Component c)
        {
            if (!(c is Behaviour b)) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) Send(b, "OnEnable");
        }

        internal static void Activate(GameObject root)
        {
            foreach (GameObject go in Hierarchy(root))
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (go.activeInHierarchy) Wake(c);
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (GameObject go in Hierarchy(root))
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is Behaviour b && b.awoken && b.enabled)
                        {
                            Send(b, "OnDisable");
                            StopCoroutines(b as MonoBehaviour);
                        }
        }

        /// <summary>
        /// Destruction happens at once, inside the call, while Unity's Object.Destroy waits until
        /// after the current frame's Update before the object is gone.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                foreach (GameObject g in Hierarchy(go).ToList())
                {
                    foreach (Component c in g.components) { Send(c, "OnDestroy"); c.destroyed = true; }
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.SetParent(null);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.awoken && b.enabled && c.gameObject.activeInHierarchy) Send(b, "OnDisable");
                Send(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        internal static void After(float seconds, Action action) { timers.Add((Time.time + seconds, action)); }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner).ToList()) co.done = true;
        }

        static void Resume(Coroutine co)
        {
            co.waitFor = null;
            while (co.stack.Count > 0 && !co.done)
            {
                IEnumerator top = co.stack.Peek();
                if (!top.MoveNext()) { co.stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitFor = current ?? "frame";
                if (current is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
            co.done = true;
        }

        static bool Ready(Coroutine co, string phase)
        {
            if (co.done || (co.owner != null && !co.owner)) return false;
            switch (co.waitFor)
            {
                case WaitForFixedUpdate _: return phase == "fixed";
                case WaitForEndOfFrame _: return phase == "end";
                case WaitForSeconds _: return phase == "update" && Time.time >= co.resumeAt - 1e-4f;
                case Coroutine other: return phase == "update" && other.done;
                default: return phase == "update";
            }
        }

        static void RunCoroutines(string phase)
        {
            foreach (Coroutine co in coroutines.ToList())
                if (Ready(co, phase)) Resume(co);
            coroutines.RemoveAll(c => c.done || (c.owner != null && !c.owner));
        }

        static IEnumerable<Behaviour> Live()
        {
            foreach (GameObject go in objects.ToList())
                foreach (Component c in go.components.ToList())
                    if (c is Behaviour b && b.awoken && b.enabled && go.activeInHierarchy && !b.destroyed)
                        yield return b;
        }

        /// <summary>Runs one frame of 0.02 seconds.</summary>
        public static void Frame()
        {
            foreach (Behaviour b in Live().ToList())
                if (started.Add(b) && b.isActiveAndEnabled) Send(b, "Start");

            // Each frame runs exactly one FixedUpdate, while Unity runs zero or several per frame
            // depending on how much time has passed.
            foreach (Behaviour b in Live().ToList()) Send(b, "FixedUpdate");
            foreach (GameObject go in objects.ToList())
                if (go.activeInHierarchy)
                    go.GetComponent<Rigidbody2D>()?.Step(Time.fixedDeltaTime);
            Contacts();
            RunCoroutines("fixed");

            Time.time += Time.deltaTime;
            foreach (Behaviour b in Live().ToList()) Send(b, "Update");
            RunCoroutines("update");
            foreach (var timer in timers.Where(t => t.time <= Time.time + 1e-4f).ToList())
            {
                timers.Remove(timer);
                timer.action();
            }
            RunCoroutines("end");
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += Time.deltaTime) Frame();
        }

        static void Contacts()
        {
            List<Collider2D> colliders = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
            foreach ((Collider2D a, Collider2D b) in contacts.ToList())
                if (!a.IsTouching(b))
                {
                    contacts.Remove((a, b));
                    Message(a, b, "Exit");
                }
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || (a.attachedRigidbody == null && b.attachedRigidbody == null)) continue;
                    if (a.IsTouching(b) && !contacts.Contains((a, b)) && !contacts.Contains((b, a)))
                    {
                        contacts.Add((a, b));
                        Message(a, b, "Enter");
                    }
                }
        }

        static void Message(Collider2D a, Collider2D b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            Vector2 relative = (a.attachedRigidbody?.velocity ?? Vector2.zero) - (b.attachedRigidbody?.velocity ?? Vector2.zero);
            foreach ((Collider2D self, Collider2D other) in new[] { (a, b), (b, a) })
            {
                if (!self || !self.gameObject.activeInHierarchy && phase == "Enter") continue;
                // Only collider and relativeVelocity are set on the collision here, while Unity's
                // Collision2D also carries the contact points.
                object arg = trigger ? (object)other : new Collision2D { collider = other, relativeVelocity = relative };
                foreach (Component c in self.gameObject.components.ToList())
                    if (c is MonoBehaviour mb)
                        Send(mb, (trigger ? "OnTrigger" : "OnCollision") + phase + "2D", arg);
            }
        }

        /// <summary>Copies a hierarchy as the engine does: public and [SerializeField] fields are copied
        /// and references inside the copied hierarchy point at the copies.</summary>
        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(original, null, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                CopyFields(pair.Key, pair.Value, map);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.SetActive(original.activeSelf);
            return copy;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            // The root copy keeps the source's name unchanged, while Unity's Instantiate adds
            // "(Clone)" to it.
            GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.SetActive(false);
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.SetParent(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.rotation = source.transform.rotation;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.Attach(go);
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, go.transform, map).SetActive(child.gameObject.activeSelf);
            return go;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsStatic && !f.IsInitOnly;
                    if (!serialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Any other value, such as an instance of a [Serializable] class or a Dictionary, is
            // shared between original and copy by reference. Unity copies serializable class
            // instances by value and leaves types it does not serialize at their default in the
            // copy.
            return value;
        }
    }
}
