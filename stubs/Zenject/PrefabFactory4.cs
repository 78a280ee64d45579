// Stand-in for Zenject.PrefabFactory<P1, P2, P3, T> (Zenject): copies the prefab it is given, injected with the three arguments, and returns its component T.
namespace Zenject
{
    public class PrefabFactory<P1, P2, P3, T> : IFactory<UnityEngine.Object, P1, P2, P3, T>
    {
        [Inject] private readonly DiContainer _container = null;

        public virtual T Create(UnityEngine.Object prefab, P1 param1, P2 param2, P3 param3)
        {
            _container.InstantiatePrefab(prefab, typeof(T), new[] { new TypeValuePair(typeof(P1), param1), new TypeValuePair(typeof(P2), param2),
                new TypeValuePair(typeof(P3), param3) }, out var component);
            return (T)(object)component;
        }
    }
}
