using System;
using System.Collections.Generic;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Controllers
{
	/// <summary>
	/// Which GameObject shows which item view model.
	/// </summary>
	public class GameObjectLookUp
	{
		private readonly Dictionary<IItemViewModel, GameObject> m_gameObjects = new Dictionary<IItemViewModel, GameObject>();

		public event Action<IItemViewModel, GameObject> OnGameObjectAdded;

		public void Register(IItemViewModel viewModel, GameObject gameObject)
		{
			m_gameObjects[viewModel] = gameObject;
			OnGameObjectAdded?.Invoke(viewModel, gameObject);
		}

		public void UnRegister(IItemViewModel viewModel) => m_gameObjects.Remove(viewModel);

		/// <summary>Null when none is registered or it has been destroyed.</summary>
		public GameObject GetGameObjectWithViewModel(IItemViewModel viewModel)
			=> viewModel != null && m_gameObjects.TryGetValue(viewModel, out var gameObject) && gameObject != null ? gameObject : null;

		public void Clear() => m_gameObjects.Clear();
	}
}
