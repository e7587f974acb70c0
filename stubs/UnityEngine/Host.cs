// Stand-in of the Unity engine: the player loop. These calls are the host's, not Unity API: the
// example host and the tests use them to load a scene, feed input, press UI and run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object obj, float due)> _destroys = new List<(Object, float)>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static HashSet<(Collider, Collider)> _overlaps = new HashSet<(Collider, Collider)>();
        static bool _loading;
        static GameObject _pressed;
        static int _frame;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>A root object kept out of the scene, for Instantiate to copy.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { prefab = true };

        /// <summary>Builds a scene as a scene file would: Awake runs once every object holds its fields.</summary>
        public static void Load(Action build)
        {
            _loading = true;
            try { build(); }
            finally { _loading = false; }
            foreach (GameObject go in objects.ToArray())
                Wake(go);
        }

        /// <summary>Destroys every object and forgets the frame's state, for a new scene.</summary>
        public static void Clear()
        {
            foreach (GameObject go in objects.ToArray())
                if (ReferenceEquals(go.transform.parent, null))
                    DestroyNow(go);
            objects.Clear();
            _destroys.Clear();
            _coroutines.Clear();
            _overlaps.Clear();
            _pressed = null;
            _frame = 0;
            Time.time = 0;
            Input.Reset();
            QuitRequested = false;
        }

        /// <summary>One frame: pointer events, Start, Update, coroutines, triggers, due destroys.</summary>
        public static void Frame(float deltaTime)
        {
            _frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.BeginFrame();
            PointerEvents();
            // Only Start and Update run here; this stub calls no OnEnable, FixedUpdate or
            // LateUpdate, which Unity does call.
            foreach (MonoBehaviour b in Behaviours())
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (MonoBehaviour b in Behaviours())
                if (b.started && Runs(b))
                    Call(b, "Update");
            RunCoroutines();
            // Trigger messages come after Update and coroutines here, while Unity sends them in
            // its physics step before Update.
            Triggers();
            RunDestroys();
            Input.EndFrame();
        }

        /// <summary>Presses a UI object: pointer down, up and click go to its handlers. False when it is not active.</summary>
        public static bool Press(GameObject ui)
        {
            if (!ui.InScene || !ui.activeInHierarchy)
                return false;
            var data = new PointerEventData();
            Send<IPointerDownHandler>(ui, h => h.OnPointerDown(data));
            Send<IPointerUpHandler>(ui, h => h.OnPointerUp(data));
            Send<IPointerClickHandler>(ui, h => h.OnPointerClick(data));
            return true;
        }

        /// <summary>The touches of the next frame.</summary>
        public static void SetTouches(params Touch[] touches) => Input.touches = touches;

        /// <summary>The mouse of the next frame: where it is, whether the left button is held, the scroll, LeftControl.</summary>
        public static void SetMouse(Vector2 position, bool held, Vector2 scroll = default, bool leftControl = false) =>
            Input.SetMouse(position, held, scroll, leftControl);

        internal static IEnumerable<GameObject> Live()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.InScene && go.activeInHierarchy)
                    yield return go;
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in Live())
                foreach (Component c in go.components)
                    if (c is MonoBehaviour b)
                        list.Add(b);
            return list;
        }

        static bool Runs(MonoBehaviour b) => b.awoken && b.Alive && b.gameObject.InScene && b.gameObject.activeInHierarchy;

        /// <summary>Calls a message method (private ones too) if the behaviour declares it; an exception is logged, as Unity does.</summary>
        internal static void Call(MonoBehaviour b, string message, params object[] args)
        {
            Type type = b.GetType();
            if (!_methods.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == message && mi.GetParameters().Length == args.Length)
                            m = mi;
                _methods[(type, message)] = m;
            }
            try
            {
                m?.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException.GetType().Name + " in " + type.Name + "." + message + ": " + e.InnerException.Message);
            }
        }

        internal static void Wake(GameObject go)
        {
            if (_loading || !go.InScene || !go.activeInHierarchy)
                return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
            foreach (Transform child in go.transform.children.ToArray())
                Wake(child.gameObject);
        }

        /// <summary>Copies the whole hierarchy with every component; references into it point at the copies.</summary>
        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion rotation) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (Object copy in map.Values)
                if (copy is Component comp && !(comp is Transform))
                {
                    Remap(comp, map);
                    comp.OnCloned();
                }
            clone.transform.SetParent(parent, false);
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation;
            }
            Wake(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, active = source.active };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
                if (!(c is Transform))
                {
                    var copy = (Component)c.CloneShallow();
                    copy.gameObject = go;
                    go.components.Add(copy);
                    map[c] = copy;
                }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static void Remap(Component comp, Dictionary<Object, Object> map)
        {
            for (Type t = comp.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(comp);
                    if (value is Object o && map.TryGetValue(o, out Object mapped))
                        f.SetValue(comp, mapped);
                    else if (value is IList list && (value is Array || value.GetType().IsGenericType))
                    {
                        // Lists are copied, as serialized fields are, so a clone never shares one.
                        IList copy = value is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(value.GetType(), list);
                        for (int i = 0; i < copy.Count; i++)
                            if (copy[i] is Object e && map.TryGetValue(e, out Object m))
                                copy[i] = m;
                        f.SetValue(comp, copy);
                    }
                }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null))
                _destroys.Add((obj, Time.time + t));
        }

        static void RunDestroys()
        {
            for (int i = _destroys.FindIndex(d => d.due <= Time.time); i >= 0; i = _destroys.FindIndex(d => d.due <= Time.time))
            {
                Object obj = _destroys[i].obj;
                _destroys.RemoveAt(i);
                DestroyNow(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (!obj.Alive)
                return;
            if (obj is GameObject go)
            {
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour b && b.awoken)
                        Call(b, "OnDestroy");
                foreach (Transform child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                go.transform.SetParent(null, false);
                go.destroyed = true;
                objects.Remove(go);
                return;
            }
            if (obj is MonoBehaviour mb && mb.awoken)
                Call(mb, "OnDestroy");
            obj.destroyed = true;
            (obj as Component)?.gameObject.components.Remove((Component)obj);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            if (Step(co))
                _coroutines.Add(co);
            return co;
        }

        static bool Step(Coroutine co)
        {
            co.lastFrame = _frame;
            if (!co.routine.MoveNext())
                return false;
            co.resumeAt = co.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            return true;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                // A coroutine ends with its object, or when the object is switched off.
                if (!Runs(co.owner))
                    _coroutines.Remove(co);
                else if (co.lastFrame < _frame && Time.time >= co.resumeAt && !Step(co))
                    _coroutines.Remove(co);
            }
        }

        /// <summary>A pointer pressed and released over the same collider clicks it, when the main camera has a PhysicsRaycaster.</summary>
        static void PointerEvents()
        {
            Camera cam = Camera.main;
            // No EventSystem object is needed here, unlike Unity, where pointer events reach 3D
            // objects only with an EventSystem in the scene as well as a PhysicsRaycaster on the
            // camera.
            if (cam == null || cam.GetComponent<PhysicsRaycaster>() == null)
                return;
            var data = new PointerEventData { position = Input.mousePosition };
            if (Input.GetMouseButtonDown(0))
            {
                _pressed = PointedObject(cam);
                Send<IPointerDownHandler>(_pressed, h => h.OnPointerDown(data));
            }
            if (Input.GetMouseButtonUp(0))
            {
                Send<IPointerUpHandler>(_pressed, h => h.OnPointerUp(data));
                if (_pressed != null && PointedObject(cam) == _pressed)
                    Send<IPointerClickHandler>(_pressed, h => h.OnPointerClick(data));
                _pressed = null;
            }
        }

        static GameObject PointedObject(Camera cam) =>
            Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit) ? hit.transform.gameObject : null;

        /// <summary>Goes up from the object to the first one with a handler, and calls all its handlers.</summary>
        static void Send<T>(GameObject go, Action<T> call)
        {
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.components.FindAll(c => c is T && c.Alive);
                foreach (Component h in handlers)
                    call((T)(object)h);
                if (handlers.Count > 0)
                    return;
            }
        }

        /// <summary>OnTriggerStay to both sides of every overlapping pair, OnTriggerExit when a pair parts.</summary>
        static void Triggers()
        {
            // Any two overlapping colliders on different objects count here, and OnTriggerEnter is
            // never sent; Unity needs one collider marked as a trigger and a Rigidbody on one
            // side, and sends OnTriggerEnter when a pair first meets.
            var colliders = new List<Collider>();
            foreach (GameObject go in Live())
                foreach (Component c in go.components)
                    if (c is Collider col)
                        colliders.Add(col);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if (colliders[i].gameObject != colliders[j].gameObject && colliders[i].Overlaps(colliders[j]))
                        now.Add((colliders[i], colliders[j]));
            foreach (var (a, b) in now)
            {
                Message(a, b, "OnTriggerStay");
                Message(b, a, "OnTriggerStay");
            }
            foreach (var (a, b) in _overlaps)
                if (!now.Contains((a, b)) && a.Alive && b.Alive)
                {
                    Message(a, b, "OnTriggerExit");
                    Message(b, a, "OnTriggerExit");
                }
            _overlaps = now;
        }

        /// <summary>The message, with the other collider, to the running behaviours on the receiver's object.</summary>
        static void Message(Collider receiver, Collider other, string message)
        {
            foreach (Component c in receiver.gameObject.components.ToArray())
                if (c is MonoBehaviour mb && Runs(mb))
                    Call(mb, message, other);
        }
    }
}
