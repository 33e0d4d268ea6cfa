/*
 * Nearby listener contracts: one reports endpoints found and lost, the other reports incoming
 * messages with a reliability flag and disconnections. An enum reports the outcome of
 * initialization.
 */
namespace GooglePlayGames.BasicApi.Nearby
{
		public interface IDiscoveryListener
		{
				void OnEndpointFound (EndpointDetails discoveredEndpoint);

				void OnEndpointLost (string lostEndpointId);
		}

		public interface IMessageListener
		{
				void OnMessageReceived (string remoteEndpointId, byte[] data, bool isReliableMessage);

				void OnRemoteEndpointDisconnected (string remoteEndpointId);
		}

		public enum InitializationStatus
		{
				Success = 0,
				VersionUpdateRequired = 1,
				InternalError = 2,
		}
}
