using System;
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Core.Objects;
using Zenject;

namespace Talneto.LanraTix.Platform.Unity.Controllers
{
	/// <summary>
	/// Creates the view model registered for an item's type (or the nearest registered base type)
	/// through the container, so its services are injected, then initialises it.
	/// </summary>
	public class ItemViewModelFactoryService : IItemViewModelFactoryService
	{
		private readonly DiContainer m_container;
		private readonly Dictionary<Type, Type> m_viewModelTypes = new Dictionary<Type, Type>();

		public ItemViewModelFactoryService(DiContainer container)
		{
			m_container = container;
			// The platform's own item, as GameObjectFactoryService registers its game-object factory.
			Register(typeof(Annotation), typeof(ViewModels.AnnotationViewModel));
		}

		public void Register(Type itemType, Type viewModelType) => m_viewModelTypes[itemType] = viewModelType;

		public T CreateAdmin<T>(int order) where T : IAdminViewModel
		{
			var admin = m_container.Instantiate<T>();
			admin.Order = order;
			return admin;
		}

		/// <summary>Null when no view model is registered for the item's type.</summary>
		public IItemViewModel Create<T>(T item) where T : IItem
		{
			for (var type = item.GetType(); type != null; type = type.BaseType)
			{
				if (m_viewModelTypes.TryGetValue(type, out var viewModelType))
				{
					return Create(viewModelType, item);
				}
			}
			return null;
		}

		public TViewModel Create<T, TViewModel>(T item) where T : IItem where TViewModel : IItemViewModel
			=> (TViewModel)Create(typeof(TViewModel), item);

		public IItemViewModel Create<T>(Type viewModelType, T item) where T : IItem
		{
			var viewModel = (IItemViewModel)m_container.Instantiate(viewModelType, new object[] { item });
			viewModel.Init();
			return viewModel;
		}
	}
}
