/*
 * Handler signature that receives an Invitation and a bool named shouldAutoAccept.
 */
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
	public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);
}
