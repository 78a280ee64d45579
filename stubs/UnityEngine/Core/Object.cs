// Stand-in for UnityEngine.Object (Unity engine): the base of engine objects, with Unity's "== null" for destroyed ones,
// Destroy (deferred to the end of the frame), Instantiate (a copy of a hierarchy with references inside it remapped) and Find*.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
    public enum FindObjectsInactive { Exclude, Include }
    public enum FindObjectsSortMode { None, InstanceID }

    public class Object
    {
        private static int s_NextId;
        internal int m_InstanceId = NextId();
        internal static int NextId() => System.Threading.Interlocked.Increment(ref s_NextId);
        internal bool m_Destroyed;
        private string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value; }
        public HideFlags hideFlags { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            var aNull = a is null || a.m_Destroyed;
            var bNull = b is null || b.m_Destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o == null);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && m_Destroyed;
        public override int GetHashCode() => m_InstanceId;
        public int GetInstanceID() => m_InstanceId;
        public override string ToString() => $"{name} ({GetType().FullName})";

        // Lifetime
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (t > 0f) EngineLoop.Delay(t, () => Destroy(obj));
            else EngineLoop.QueueDestroy(obj);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored here, so an asset is destroyed like any object, whereas
        /// Unity refuses to destroy an asset unless this is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (obj is null || obj.m_Destroyed) return;
            obj.DestroyNow();
        }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity's DontDestroyOnLoad works only on root objects and warns for a child; this
            // stub instead moves the whole root of a child's hierarchy into the kept scene.
            if (go != null) go.transform.root.gameObject.m_Scene = SceneManagement.SceneManager.s_DontDestroy;
        }

        internal virtual void DestroyNow() { m_Destroyed = true; }

        // Instantiate
        public static Object Instantiate(Object original) => Clone(original, null, false, null);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, false, (position, rotation));
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, false, (position, rotation));
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, false, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, false, (position, rotation));

        private static Object Clone(Object original, Transform parent, bool worldStays, (Vector3, Quaternion)? pose)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var map0 = new Dictionary<Object, Object>();
                var copy = Cloner.CopyObject(original, map0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) so.Created();
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var clone = Cloner.CloneHierarchy(sourceGo, map);
            clone.name = sourceGo.name + "(Clone)";
            var t = clone.transform; var st = sourceGo.transform;
            if (parent != null)
            {
                t.SetParentRaw(parent);
                if (pose.HasValue) t.SetPositionAndRotation(pose.Value.Item1, pose.Value.Item2);
                else if (worldStays) t.SetPositionAndRotation(st.position, st.rotation);
            }
            else if (pose.HasValue) { t.localPosition = pose.Value.Item1; t.localRotation = pose.Value.Item2; }
            else { t.localPosition = st.position; t.localRotation = st.rotation; }
            Cloner.Remap(map);
            clone.Activate();
            return original is GameObject ? clone : map[original];
        }

        // Find
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
        public static Object FindObjectOfType(Type type, bool includeInactive) => Scan(type, includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Scan(typeof(T), false).Cast<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Scan(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => Scan(type, false).ToArray();
        public static Object[] FindObjectsOfType(Type type, bool includeInactive) => Scan(type, includeInactive).ToArray();
        public static T FindFirstObjectByType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static T FindFirstObjectByType<T>(FindObjectsInactive inactive) where T : Object => (T)FindObjectOfType(typeof(T), inactive == FindObjectsInactive.Include);
        public static Object FindFirstObjectByType(Type type) => FindObjectOfType(type, false);
        public static Object FindFirstObjectByType(Type type, FindObjectsInactive inactive) => FindObjectOfType(type, inactive == FindObjectsInactive.Include);
        public static T FindAnyObjectByType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static T FindAnyObjectByType<T>(FindObjectsInactive inactive) where T : Object => (T)FindObjectOfType(typeof(T), inactive == FindObjectsInactive.Include);
        public static Object FindAnyObjectByType(Type type) => FindObjectOfType(type, false);
        /// <summary>
        /// sortMode is ignored in all these overloads: results keep scan order even for InstanceID,
        /// which Unity sorts by instance ID.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode sortMode) where T : Object => FindObjectsOfType<T>(inactive == FindObjectsInactive.Include);
        public static Object[] FindObjectsByType(Type type, FindObjectsSortMode sortMode) => FindObjectsOfType(type, false);
        public static Object[] FindObjectsByType(Type type, FindObjectsInactive inactive, FindObjectsSortMode sortMode) => FindObjectsOfType(type, inactive == FindObjectsInactive.Include);

        private static IEnumerable<Object> Scan(Type type, bool includeInactive)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                return ScriptableObject.s_All.Where(o => !o.m_Destroyed && type.IsInstanceOfType(o)).ToList();
            var result = new List<Object>();
            foreach (var go in GameObject.s_All.ToArray())
            {
                if (go.m_Destroyed || go.IsAsset || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (var c in go.m_Components)
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed) result.Add(c);
            }
            return result;
        }
    }
}
