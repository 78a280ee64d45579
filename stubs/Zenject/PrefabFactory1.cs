// Stand-in for Zenject.PrefabFactory<T> (Zenject): copies the prefab it is given, injected, and returns its component T.
namespace Zenject
{
    public class PrefabFactory<T> : IFactory<UnityEngine.Object, T>
    {
        [Inject] private readonly DiContainer _container = null;

        public virtual T Create(UnityEngine.Object prefab)
        {
            _container.InstantiatePrefab(prefab, typeof(T), null, out var component);
            return (T)(object)component;
        }
    }
}
