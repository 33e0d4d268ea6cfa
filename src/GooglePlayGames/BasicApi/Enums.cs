/*
 * Options for the basic games API: the data source for reads, leaderboard collection, start point
 * and time span, plus a delegate for received invitations.
 */
namespace GooglePlayGames.BasicApi
{
		public enum DataSource
		{
				ReadCacheOrNetwork = 0,
				ReadNetworkOnly = 1,
		}

		public delegate void InvitationReceivedDelegate (GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept);

		public enum LeaderboardCollection
		{
				Public = 1,
				Social = 2,
		}

		public enum LeaderboardStart
		{
				TopScores = 1,
				PlayerCentered = 2,
		}

		public enum LeaderboardTimeSpan
		{
				Daily = 1,
				Weekly = 2,
				AllTime = 3,
		}
}
