using System;

using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Services.Interfaces
{
	/// <summary>
	/// Places the shared room in space and resets the project collection.
	/// </summary>
	public interface IPlacementService
	{
		event Action OnStartFirstPlacement;

		event Action OnPlacementRequested;

		event Action OnRoomPlaced;
		
		event Action OnRepositionRoom;

		/// <summary>
		/// First placement and later repositioning raise separate events.
		/// </summary>
		void TriggerFirstPlacement();

		void TriggerRepositionRoom();

		void TriggerPlacementRequest();

		Vector3 Position { get; set; }

		Quaternion Rotation { get; set; }

		bool IsPlacing { get; }

		/// <summary>
		/// Fixes the position of our Space3D game object in space, independent of what happens to the headset
		/// </summary>
		void AnchorSpace3D();

		void ResetProjectCollection();

		void ResetProjectCollectionLocation();

		void ResetProjectCollectionVerticalScale();

		void ResetProjectCollectionRPS();

		/// <summary>
		/// The root object shared by all users in the room.
		/// </summary>
		GameObject GetSharedSpace();
	}
}
