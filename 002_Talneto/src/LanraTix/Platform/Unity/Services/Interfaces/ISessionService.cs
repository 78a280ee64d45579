using System;
using System.Collections.Generic;

using Assets.Talneto.LanraTixPlatform.Platform.Unity.Serialization;
using Talneto.LanraTix.Platform.Unity.Controllers;

namespace Talneto.LanraTix.Platform.Unity.Services.Interfaces
{
	/// <summary>
	/// Reads and writes project state to Photon room properties, keyed by id.
	/// </summary>
	public interface ISessionService
	{
		void WriteToRoom(string text, string id);
		/// <summary>
		/// Reads the text stored under id in the room.
		/// </summary>
		string ReadFromRoom(string id);

		void Write<T>(T viewModel) where T : IGameObjectViewModel;

		void WriteServiceDto(ISerializationHandlerBase service);

		void ReadService(ISerializationHandlerBase service);

		/// <summary>
		/// Reads every registered handler from the room.
		/// </summary>
		void ReadServices();

		void WriteServices();

		/// <summary>
		/// Clears the room state.
		/// </summary>
		void Reset();

		void InitializeServices(IEnumerable<ISerializationHandlerBase> projectHandlers);

		/// <summary>
		/// Occurs when all project properties are reset on the master client, for example when a new project is made
		/// </summary>
		event Action AllPhotonRoomPropertiesReset;
	}
}
