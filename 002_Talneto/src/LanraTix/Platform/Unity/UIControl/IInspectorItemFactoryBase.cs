using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.UIControl
{
    /// <summary>
    /// Builds an inspector GameObject from a model and a data object. The parameters are
    /// contravariant, so a factory for a base type can also be used for derived ones.
    /// </summary>
    public interface IInspectorItemFactoryBase<in TModel, in TDto> where TDto : UiItemFactoryDto
    {
        /// <summary>
        /// Create the inspector item for the given model.
        /// </summary>
        /// <param name="model">The model to create the item for.</param>
        /// <param name="dto">The data used to build the item.</param>
        /// <returns>The created game object.</returns>
        public GameObject Create(TModel model, TDto dto);
    }
}
