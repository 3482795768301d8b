// Stand-in for the Unity engine: the player loop. Awake/Start/Update/OnDestroy sent by reflection as Unity sends them,
// coroutines, Invoke, tweens, end-of-frame destroys and scene loads, and a main-thread SynchronizationContext.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly object sync = new object();
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<(MonoBehaviour target, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        private static readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();
        private static List<Component> building;
        private static int buildDepth;
        private static Thread mainThread;

        internal static bool BuildingAsset;

        public static bool IsMainThread => Thread.CurrentThread == mainThread;

        private class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public float waitUntil;
            public Coroutine waitFor;
            public Coroutine handle = new Coroutine();
        }

        private class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => posted.Add(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread) d(state);
                else Run(() => d(state));
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Starts the frame loop on its own main thread (about 60 frames a second).</summary>
        public static void Start()
        {
            if (mainThread != null) return;
            var ready = new ManualResetEventSlim();
            mainThread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new MainContext());
                Time.Begin();
                ready.Set();
                Loop();
            }) { IsBackground = true, Name = "Unity main thread" };
            mainThread.Start();
            ready.Wait();
        }

        /// <summary>Runs an action on the main thread between frames and waits for it.</summary>
        public static void Run(Action action) => Run<object>(() => { action(); return null; });

        public static T Run<T>(Func<T> func)
        {
            if (IsMainThread) return func();
            T result = default;
            Exception error = null;
            using var done = new ManualResetEventSlim();
            posted.Add(() =>
            {
                try { result = func(); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            done.Wait();
            if (error != null) throw new AggregateException(error);
            return result;
        }

        private static void Loop()
        {
            var frame = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                frame.Restart();
                Frame();
                while (frame.ElapsedMilliseconds < 16)
                {
                    if (posted.TryTake(out var action, TimeSpan.FromMilliseconds(16 - frame.ElapsedMilliseconds)))
                        Guard(action);
                }
            }
        }

        private static void Frame()
        {
            Time.Tick();
            while (posted.TryTake(out var action)) Guard(action);

            foreach (var mb in Snapshot(pendingStart))
            {
                lock (sync) pendingStart.Remove(mb);
                // A behaviour that is disabled or inactive at this point is dropped from
                // pendingStart and never started, so it never gets Update either; Unity would call
                // Start once it is first enabled.
                if (Alive(mb)) { mb.started = true; Send(mb, "Start"); }
            }
            // Only Update is sent each frame; LateUpdate and FixedUpdate, which Unity also calls,
            // never run here.
            foreach (var mb in Snapshot(objects).Where(g => g.inScene && g.activeInHierarchy).SelectMany(g => g.components.ToList()).OfType<MonoBehaviour>())
                if (mb.started && Alive(mb)) Send(mb, "Update");

            foreach (var r in Snapshot(routines))
            {
                // A routine whose owner is merely disabled is dropped as done, while Unity keeps
                // running coroutines of a disabled MonoBehaviour and stops them only on
                // deactivation or destroy.
                if (!Alive(r.owner)) { lock (sync) routines.Remove(r); r.handle.done = true; continue; }
                if (r.waitFor != null && !r.waitFor.done) continue;
                if (Time.time < r.waitUntil) continue;
                Step(r);
            }
            foreach (var inv in Snapshot(invokes).Where(i => Time.time >= i.at))
            {
                lock (sync) invokes.Remove(inv);
                if (!inv.target.destroyed) Guard(() => Method(inv.target.GetType(), inv.method)?.Invoke(inv.target, null));
            }
            DG.Tweening.DOTween.Update(Time.deltaTime);

            foreach (var o in Snapshot(pendingDestroy)) DestroyNow(o);
            lock (sync) pendingDestroy.Clear();
            SceneManagement.SceneManager.LoadPending();
        }

        private static List<T> Snapshot<T>(List<T> list)
        {
            lock (sync) return list.ToList();
        }

        private static bool Alive(MonoBehaviour mb) => !mb.destroyed && mb.gameObject != null && mb.gameObject.activeInHierarchy && mb.enabled;

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
        }

        // ---------- objects ----------

        internal static void Register(GameObject go)
        {
            lock (sync) objects.Add(go);
        }

        internal static IEnumerable<GameObject> SceneObjects() => Snapshot(objects).Where(g => g.inScene);

        /// <summary>Builds a scene or an asset: Awake waits until the whole build exists and its fields are set.</summary>
        public static void Build(Action build, bool asset = false)
        {
            var outer = building;
            var outerAsset = BuildingAsset;
            building = new List<Component>();
            BuildingAsset = asset;
            buildDepth++;
            var built = building;
            try { build(); }
            finally
            {
                buildDepth--;
                building = outer;
                BuildingAsset = outerAsset;
            }
            if (!asset) foreach (var c in built) Awake(c);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.isAsset) return;
            if (building != null) building.Add(c);
            else Awake(c);
        }

        internal static void Activated(GameObject go)
        {
            foreach (var c in go.components.ToList()) Awake(c);
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) Activated(child.gameObject);
        }

        private static void Awake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy || mb.gameObject.isAsset) return;
            mb.awoken = true;
            // Only Awake is sent here; OnEnable, which Unity calls right after Awake on an enabled
            // behaviour, never runs, and neither does OnDisable before OnDestroy.
            Send(mb, "Awake");
            lock (sync) pendingStart.Add(mb);
        }

        private static readonly ConcurrentDictionary<(Type, string), MethodInfo> methods = new ConcurrentDictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Method(Type type, string name) => methods.GetOrAdd((type, name), key =>
        {
            for (var t = key.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == key.Item2 && x.GetParameters().Length == 0);
                if (m != null) return m;
            }
            return null;
        });

        private static void Send(MonoBehaviour mb, string message)
        {
            var m = Method(mb.GetType(), message);
            if (m == null) return;
            Guard(() =>
            {
                if (m.Invoke(mb, null) is IEnumerator routine) StartCoroutine(mb, routine);
            });
        }

        internal static void QueueDestroy(Object o)
        {
            if (o == null) return;
            lock (sync) pendingDestroy.Add(o);
        }

        private static void DestroyNow(Object o)
        {
            if (o is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) Destroyed(c);
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                lock (sync) objects.Remove(go);
            }
            else if (o is Component c)
            {
                Destroyed(c);
                c.gameObject?.components.Remove(c);
            }
            else o.destroyed = true;
        }

        private static void Destroyed(Component c)
        {
            if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
            c.destroyed = true;
        }

        /// <summary>Destroys every root object not kept by DontDestroyOnLoad (or every one).</summary>
        public static void Unload(bool all)
        {
            foreach (var go in Snapshot(objects).Where(g => g.transform.parent == null && !g.isAsset && (all || !g.keptOnLoad)))
                DestroyNow(go);
            if (!all) return;
            lock (sync)
            {
                routines.Clear();
                invokes.Clear();
                pendingStart.Clear();
            }
            DG.Tweening.DOTween.KillAll();
        }

        // ---------- coroutines and Invoke ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Routine { owner = owner };
            r.stack.Push(routine);
            Step(r);
            if (!r.handle.done) lock (sync) routines.Add(r);
            return r.handle;
        }

        private static void Step(Routine r)
        {
            r.waitFor = null;
            r.waitUntil = 0;
            while (r.stack.Count > 0)
            {
                var top = r.stack.Peek();
                bool moved = false;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); }
                if (!moved) { r.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case WaitForSeconds w: r.waitUntil = Time.time + w.seconds; return;
                    case IEnumerator nested: r.stack.Push(nested); continue;
                    case Coroutine c: r.waitFor = c; return;
                    // Any other yielded value, null included, resumes on the next frame; Unity
                    // instead resumes a WaitForEndOfFrame at the end of the current frame and
                    // waits for an AsyncOperation to finish.
                    default: r.waitUntil = Time.time + 0.0001f; return;
                }
            }
            r.handle.done = true;
            lock (sync) routines.Remove(r);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            lock (sync) routines.RemoveAll(r => r.owner == (object)owner);
        }

        internal static void Invoke(MonoBehaviour target, string method, float seconds)
        {
            lock (sync) invokes.Add((target, method, Time.time + seconds));
        }

        // ---------- Instantiate ----------

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                Serializer.CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return (T)(Object)copy;
            }
            var sourceGo = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = null;
            Build(() =>
            {
                clone = CloneHierarchy(sourceGo, map);
                clone.name = sourceGo.name + "(Clone)";
                clone.transform.SetParent(parent, false);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform))
                        Serializer.CopyFields(from, pair.Value, map);
            });
            return (T)map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var types = source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes;
            var copy = new GameObject(source.name, types) { tag = source.tag, layer = source.layer };
            map[source] = copy;
            var t = copy.transform;
            t.localPosition = source.transform.localPosition;
            t.localScale = source.transform.localScale;
            t.localEulerAngles = source.transform.localEulerAngles;
            if (source.transform is RectTransform sr && t is RectTransform tr)
            {
                tr.anchorMin = sr.anchorMin; tr.anchorMax = sr.anchorMax; tr.pivot = sr.pivot; tr.sizeDelta = sr.sizeDelta;
            }
            map[source.transform] = t;
            copy.SetActive(source.activeSelf);
            var saved = building;
            building = new List<Component>();
            foreach (var c in source.components.Where(c => !(c is Transform)))
                map[c] = copy.AddComponent(c.GetType());
            saved.AddRange(building);
            building = saved;
            foreach (var child in source.transform.children)
                CloneHierarchy(child.gameObject, map).transform.SetParent(t, false);
            return copy;
        }
    }
}
