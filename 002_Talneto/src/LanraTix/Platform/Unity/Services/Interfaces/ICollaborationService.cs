using System;

using Talneto.LanraTix.Platform.Core.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Unity.Services.Interfaces
{
	/// <summary>
	/// Per-user collaboration toggles; each On* method sets a flag and raises the matching event.
	/// </summary>
	public interface ICollaborationService : IService
	{
		/// <summary>
		/// Indicates whether the user is able to hear voice chat or not.
		/// </summary>
		bool VoiceEnabled { get; set; }

		/// <summary>
		/// Indicates whether the user is able to use/see hand pointers or not.
		/// </summary>
		bool LaserEnabled { get; set; }

		/// <summary>
		/// Indicates whether the user is able to use/see hand pointers or not.
		/// </summary>
		bool HandsEnabled { get; set; }

		/// <summary>
		/// Whether body avatars are shown.
		/// </summary>
		bool BodyEnabled { get; set; }
		
		/// <summary>
		/// Whether full avatars are shown.
		/// </summary>
		bool AvatarEnabled { get; set; }

		/// <summary>
		/// Indicates whether the user is able to see emoji faces or not.
		/// </summary>
		bool FacesEnabled { get; set; }

		/// <summary>
		/// Indicates whether the user is able to see name labels or not.
		/// </summary>
		bool NamesEnabled { get; set; }

		/// <summary>
		/// Number of players in the current room.
		/// </summary>
		int CurrentRoomPlayerCount { get; }

		/// <summary>
		/// True when this client is the Photon master client.
		/// </summary>
		bool IsMasterClient { get; }
		void OnVoice(bool enabled);
		void OnLaser(bool enabled);
		void OnHands(bool enabled);
		void OnBody(bool enabled);
		void OnAvatar(bool enabled);
		void OnFaces(bool enabled);
		void OnNames(bool enabled);
		/// <summary>
		/// Updates the player count and raises OnNumberOfPlayersChanged.
		/// </summary>
		void OnNumberOfPlayers(int numberOfPlayers);

		event EventHandler<bool> OnVoiceEnabled;

		event EventHandler<bool> OnLaserEnabled;

		event EventHandler<bool> OnHandsEnabled;
		
		event EventHandler<bool> OnBodyEnabled;
		
		event EventHandler<bool> OnAvatarEnabled;

		event EventHandler<bool> OnFacesEnabled;

		event EventHandler<bool> OnNamesEnabled;

		event Action<int> OnNumberOfPlayersChanged;
	}
}
