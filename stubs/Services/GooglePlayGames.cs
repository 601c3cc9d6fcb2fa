// Stand-in for the Google Play Games plugin (GooglePlayGames, with the Google Play services types under
// Com.Google.Android.Gms that the game's 3rd_party fragments name) and for Unity's Social entry point that
// the plugin signs in through. There is no Google account here: sign-in reports not signed in, the
// platform calls keep nothing (nothing reads the configuration), and the saved-game picker answers that
// the user is not signed in, with no game. The types the fragments only name are left empty.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform instance;

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
		}

		public static PlayGamesPlatform Activate() => Instance;

		public ISavedGameClient SavedGame { get; } = new SignedOutSavedGameClient();

		sealed class SignedOutSavedGameClient : ISavedGameClient
		{
			public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI,
				bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback)
			{
				callback?.Invoke(SelectUIStatus.AuthenticationError, null);
			}
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		PlayGamesClientConfiguration()
		{
		}

		public class Builder
		{
			public Builder EnableSavedGames() => this;

			public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
		}
	}

	public enum CommonStatusCodes
	{
	}

	public class PlayerStats
	{
	}
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SelectUIStatus
	{
		AuthenticationError
	}

	public interface ISavedGameMetadata
	{
	}

	public interface ISavedGameClient
	{
		void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI,
			bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback);
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation
	{
	}
}

namespace GooglePlayGames.Native.PInvoke
{
	public class PlatformConfiguration
	{
	}

	public class TokenClient
	{
	}
}

namespace Com.Google.Android.Gms.Common.Api
{
	public class GoogleApiClient
	{
	}

	public class PendingResult<R>
	{
	}

	public class Status
	{
	}
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public class PlayerStats
	{
	}

	public class Stats_LoadPlayerStatsResultObject
	{
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static ILocalUser localUser { get; } = new SignedOutUser();

		sealed class SignedOutUser : ILocalUser
		{
			public void Authenticate(Action<bool> callback)
			{
				callback?.Invoke(false);
			}
		}
	}
}
