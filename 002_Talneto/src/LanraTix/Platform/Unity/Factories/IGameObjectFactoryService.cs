using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Selection;

using JetBrains.Annotations;

using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Factories
{
    /// <summary>
    /// Central place for creating and injecting objects and finding the factory for a view model.
    /// </summary>
    public interface IGameObjectFactoryService
    {
        /// <summary>
        /// Unlike AddComponent, this also initializes the new component.
        /// </summary>
        T AddAndInitializeComponent<T>(GameObject gameObject) where T : Component;
        T AddComponent<T>(GameObject gameObject) where T : Component;

        /// <summary>
        /// Attaches selection behavior to the GameObject and links it to the view model.
        /// </summary>
        Selectable AddSelectable(GameObject gameObject, IGameObjectViewModel viewModel);

        /// <summary>
        ///     This is just Zenject instantiate version that ignores monobehaviors.
        /// </summary>
        /// <example>
        ///     <code>
        /// MyClass myClassInstance = (MyClass)_factoryService.CreateAndInjectNonMono(typeof(MyClass));
        /// </code>
        /// </example>
        /// <param name="type">The type.</param>
        /// <returns>
        ///     The created <see cref="T:System.Object" />
        /// </returns>
        object CreateAndInjectNonMono([NotNull] System.Type type);

        /// <summary>
        /// Returns null when no registered factory handles this view model, so callers must check.
        /// </summary>
        [CanBeNull]
        IGameObjectFactory GetFactory(IItemViewModel viewModel);

        /// <summary>
        ///     Associates all dependencies in the given object, installed by this container.
        /// </summary>
        /// <param name="objectToInject">The object to inject.</param>
        void Inject(object objectToInject);

        /// <summary>
        /// Creates a copy of a prefab through the service, not through a direct Object.Instantiate
        /// call.
        /// </summary>
        GameObject Instantiate(GameObject prefab);

        /// <summary>
        /// Registers a factory for the type given by its ViewModelType.
        /// </summary>
        void Register(IGameObjectFactory gameObjectFactory);
    }
}
