// Stand-in for Zenject.DiContainer (Zenject): a working dependency-injection container. Holds bindings, builds
// objects by constructor injection, fills [Inject] fields, properties and methods, and instantiates prefabs and
// components with every MonoBehaviour of the copy injected. Unresolved contracts are looked up in the parents.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class DiContainer
    {
        private sealed class TypeInfo
        {
            public ConstructorInfo Constructor;
            public readonly List<MemberInfo> Members = new List<MemberInfo>();
            public readonly List<MethodInfo> Methods = new List<MethodInfo>();
        }

        private const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, TypeInfo> s_TypeInfos = new Dictionary<Type, TypeInfo>();

        private readonly List<BindInfo> m_Bindings = new List<BindInfo>();
        private readonly List<object> m_InjectQueue = new List<object>();
        private readonly DiContainer[] m_Parents;
        internal readonly Dictionary<Type, object> m_Singletons = new Dictionary<Type, object>();

        public DiContainer() : this(Array.Empty<DiContainer>()) { }

        public DiContainer(IEnumerable<DiContainer> parentContainers) { m_Parents = parentContainers.Where(p => p != null).ToArray(); }

        // ---- Binding ----

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>() => new ConcreteIdBinderGeneric<TContract>(AddBinding(new[] { typeof(TContract) }, typeof(TContract)));

        public FromBinderNonGeneric BindInterfacesAndSelfTo<T>() => BindInterfacesAndSelfTo(typeof(T));

        public FromBinderNonGeneric BindInterfacesAndSelfTo(Type type) => new FromBinderNonGeneric(AddBinding(type.GetInterfaces().Append(type), type));

        public FactoryFromBinder<TContract> BindFactory<TContract, TFactory>() where TFactory : PlaceholderFactory<TContract>
            => new FactoryFromBinder<TContract>(AddFactoryBinding(typeof(TContract), typeof(TFactory)));

        public FactoryFromBinder<TParam1, TContract> BindFactory<TParam1, TContract, TFactory>() where TFactory : PlaceholderFactory<TParam1, TContract>
            => new FactoryFromBinder<TParam1, TContract>(AddFactoryBinding(typeof(TContract), typeof(TFactory)));

        public FactoryFromBinder<TParam1, TParam2, TParam3, TParam4, TContract> BindFactory<TParam1, TParam2, TParam3, TParam4, TContract, TFactory>()
            where TFactory : PlaceholderFactory<TParam1, TParam2, TParam3, TParam4, TContract>
            => new FactoryFromBinder<TParam1, TParam2, TParam3, TParam4, TContract>(AddFactoryBinding(typeof(TContract), typeof(TFactory)));

        internal BindInfo AddBinding(IEnumerable<Type> contractTypes, Type concreteType)
        {
            var info = new BindInfo(this, contractTypes, concreteType);
            m_Bindings.Add(info);
            return info;
        }

        // The factory is made once; its Create calls the binder's way of making the contract, with the given arguments.
        private BindInfo AddFactoryBinding(Type contractType, Type factoryType)
        {
            var info = AddBinding(new[] { factoryType }, factoryType);
            info.Scope = BindInfo.Scopes.Cached;
            info.Creator = _ =>
            {
                var factory = (PlaceholderFactoryBase)Instantiate(factoryType);
                factory.m_Make = args => info.FactoryMake(args);
                return factory;
            };
            info.FactoryMake = args => Construct(contractType, args, true);
            return info;
        }

        // ---- Resolving ----

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type contractType) => ResolveCore(contractType, null, false, null);

        // Null when nothing is bound to the contract.
        public object TryResolve(Type contractType) => ResolveCore(contractType, null, true, null);

        public List<T> ResolveAll<T>() => FindAll(typeof(T), true).Select(b => (T)b.GetInstance(MakeContext(typeof(T)))).ToList();

        internal List<T> ResolveAllLocal<T>() => FindAll(typeof(T), false).Select(b => (T)b.GetInstance(MakeContext(typeof(T)))).ToList();

        private InjectContext MakeContext(Type type, object target = null) => new InjectContext { Container = this, MemberType = type, ObjectInstance = target };

        private IEnumerable<BindInfo> FindAll(Type type, bool withParents)
        {
            var local = m_Bindings.Where(b => b.Identifier == null && b.ContractTypes.Contains(type));
            return withParents ? local.Concat(m_Parents.SelectMany(p => p.FindAll(type, true))) : local;
        }

        private List<BindInfo> Find(Type type, object id)
        {
            var local = m_Bindings.Where(b => Equals(b.Identifier, id) && b.ContractTypes.Contains(type)).ToList();
            if (local.Count > 0) return local;
            foreach (var parent in m_Parents)
            {
                var found = parent.Find(type, id);
                if (found.Count > 0) return found;
            }
            return local;
        }

        internal object ResolveCore(Type type, object id, bool optional, object target)
        {
            var found = Find(type, id);
            if (found.Count == 1) return found[0].GetInstance(MakeContext(type, target));
            if (found.Count > 1) throw new ZenjectException($"Found multiple matches for '{type}' while resolving for '{target?.GetType()}'.");
            if (type == typeof(DiContainer) && id == null) return this;
            if (optional) return null;
            throw new ZenjectException($"Unable to resolve '{type}'{(id != null ? $" with id '{id}'" : "")} while building '{target?.GetType()}'.");
        }

        // ---- Instantiating ----

        public T Instantiate<T>() => (T)Instantiate(typeof(T));


        public object Instantiate(Type concreteType) => Construct(concreteType, null, true);

        public object Instantiate(Type concreteType, IEnumerable<object> extraArgs) => Construct(concreteType, Args(extraArgs), true);


        public T InstantiateComponent<T>(GameObject gameObject) where T : Component => InstantiateComponent<T>(gameObject, null);

        public T InstantiateComponent<T>(GameObject gameObject, IEnumerable<object> extraArgs) where T : Component
        {
            var component = gameObject.AddComponent<T>();
            InjectMembers(component, Args(extraArgs));
            return component;
        }

        public GameObject InstantiatePrefab(Object prefab) => InstantiatePrefab(prefab, null, null, out _);

        // The parent of the objects this container instantiates (its context's, when the context parents new objects).
        public Transform DefaultParent { get; set; }

        public GameObject CreateEmptyGameObject(string name) => new GameObject(name);

        // Copies the prefab with the copy inactive, injects every MonoBehaviour in it (the one of componentType with
        // the extra arguments), then activates it, so Awake runs after injection as in Zenject.
        internal GameObject InstantiatePrefab(Object prefab, Type componentType, TypeValuePair[] args, out Component target)
        {
            var source = prefab as GameObject ?? ((Component)prefab).gameObject;
            var wasActive = source.activeSelf;
            if (wasActive) source.SetActive(false);
            GameObject copy;
            try { copy = Object.Instantiate(source, DefaultParent); }
            finally { if (wasActive) source.SetActive(true); }
            target = componentType == null ? null : copy.GetComponentInChildren(componentType, true);
            if (componentType != null && target == null) throw new ZenjectException($"Prefab '{source.name}' has no component '{componentType}'.");
            foreach (var behaviour in copy.GetComponentsInChildren<MonoBehaviour>(true))
                InjectMembers(behaviour, behaviour == target ? args : null);
            if (wasActive) copy.SetActive(true);
            return copy;
        }

        // Builds an object by its constructor (a component on a new GameObject), then injects its members.
        internal object Construct(Type type, TypeValuePair[] args, bool injectMembers)
        {
            var o = Construct(type, args);
            if (injectMembers) InjectMembers(o, args);
            return o;
        }

        internal object Construct(Type type, TypeValuePair[] args)
        {
            // A component type gets a new GameObject here. Zenject's Instantiate instead refuses
            // component types and points to InstantiateComponent or the prefab methods.
            if (typeof(Component).IsAssignableFrom(type)) return new GameObject(type.Name).AddComponent(type);
            var ctor = GetTypeInfo(type).Constructor;
            if (ctor == null) return Activator.CreateInstance(type);
            var used = new bool[args?.Length ?? 0];
            var values = ctor.GetParameters().Select(p => ResolveMember(p.ParameterType, p.GetCustomAttribute<InjectAttribute>(),
                p.HasDefaultValue, p.HasDefaultValue ? p.DefaultValue : null, args, used, type)).ToArray();
            return ctor.Invoke(values);
        }

        // ---- Injecting ----

        public void Inject(object injectable) => InjectMembers(injectable, null);

        public void InjectGameObject(GameObject gameObject)
        {
            foreach (var behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true)) InjectMembers(behaviour, null);
        }

        // Queues an object to be injected when the context resolves its roots, or earlier if it is resolved first.
        public void QueueForInject(object instance)
        {
            if (instance != null && !instance.GetType().IsValueType && m_InjectQueue.FindIndex(x => ReferenceEquals(x, instance)) < 0) m_InjectQueue.Add(instance);
        }

        internal void LazyInject(object instance)
        {
            if (instance != null && m_InjectQueue.FindIndex(x => ReferenceEquals(x, instance)) >= 0) InjectMembers(instance, null);
        }

        // Injects the queued objects, then makes every NonLazy binding's object.
        internal void ResolveRoots()
        {
            while (m_InjectQueue.Count > 0) LazyInject(m_InjectQueue[0]);
            foreach (var b in m_Bindings.ToArray()) if (b.NonLazy) b.GetInstance(MakeContext(b.ContractTypes[0]));
        }

        internal void InjectMembers(object target, TypeValuePair[] args)
        {
            m_InjectQueue.RemoveAll(x => ReferenceEquals(x, target));
            var info = GetTypeInfo(target.GetType());
            var used = new bool[args?.Length ?? 0];
            foreach (var m in info.Members)
            {
                var attr = m.GetCustomAttribute<InjectAttribute>();
                if (m is FieldInfo f) f.SetValue(target, ResolveMember(f.FieldType, attr, false, null, args, used, target));
                else if (m is PropertyInfo p) p.SetValue(target, ResolveMember(p.PropertyType, attr, false, null, args, used, target));
            }
            foreach (var method in info.Methods)
                method.Invoke(target, method.GetParameters().Select(p => ResolveMember(p.ParameterType, p.GetCustomAttribute<InjectAttribute>(),
                    p.HasDefaultValue, p.HasDefaultValue ? p.DefaultValue : null, args, used, target)).ToArray());
        }

        private object ResolveMember(Type type, InjectAttribute attr, bool hasDefault, object defaultValue, TypeValuePair[] args, bool[] used, object target)
        {
            for (var i = 0; i < used.Length; i++)
            {
                if (used[i] || !type.IsAssignableFrom(args[i].Type)) continue;
                used[i] = true;
                return args[i].Value;
            }
            var value = ResolveCore(type, attr?.Id, hasDefault || (attr?.Optional ?? false), target);
            return value ?? (hasDefault ? defaultValue : type.IsValueType ? Activator.CreateInstance(type) : null);
        }

        private static TypeValuePair[] Args(IEnumerable<object> extraArgs) => extraArgs?.Select(a => new TypeValuePair(a.GetType(), a)).ToArray();

        // The constructor to call, and the [Inject] fields, properties and methods, base classes first. A virtual
        // method overridden further down is called once.
        private static TypeInfo GetTypeInfo(Type type)
        {
            lock (s_TypeInfos)
            {
                if (s_TypeInfos.TryGetValue(type, out var info)) return info;
                info = new TypeInfo();
                var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public);
                if (ctors.Length == 0) ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic);
                info.Constructor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute))) ?? ctors.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
                foreach (var t in chain)
                {
                    info.Members.AddRange(t.GetFields(DeclaredInstance).Where(f => f.IsDefined(typeof(InjectAttribute))));
                    info.Members.AddRange(t.GetProperties(DeclaredInstance).Where(p => p.IsDefined(typeof(InjectAttribute)) && p.CanWrite));
                    foreach (var m in t.GetMethods(DeclaredInstance).Where(m => m.IsDefined(typeof(InjectAttribute))))
                    {
                        info.Methods.RemoveAll(b => b.IsVirtual && b.GetBaseDefinition() == m.GetBaseDefinition());
                        info.Methods.Add(m);
                    }
                }
                s_TypeInfos[type] = info;
                return info;
            }
        }
    }
}
