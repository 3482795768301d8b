// Stand-in for the two pieces of the Nakama Unity SDK that the game uses and the NakamaClient package lacks:
// UnityWebRequestAdapter (hands on to the package's own HTTP adapter) and the client.NewSocket() extension.
namespace Nakama
{
    public static class UnityWebRequestAdapter
    {
        /// <summary>
        /// Sends through the package's own HTTP adapter, not through UnityWebRequest as the Unity
        /// SDK's adapter does.
        /// </summary>
        public static IHttpAdapter Instance { get; } = HttpRequestAdapter.WithGzip();
    }

    public static class ClientExtensions
    {
        public static ISocket NewSocket(this IClient client) => Socket.From(client, new WebSocketStdlibAdapter());
    }
}
