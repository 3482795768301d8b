/*
 * Editor-button harness for the local duel server. StartServer links a Client and a LocalServer to
 * each other and starts a bot game. SendMessage must come after StartServer, because _client is
 * null until then.
 */
using EditorAttributes;
using JALDALIX.Duel;
using JALDALIX.Duel.LocalServer;
using UnityEngine;

public class Server : MonoBehaviour
{
    private LocalServer _localServer;
    private Client _client;

    [ButtonField("StartServer")] [SerializeField]
    private Void startServerButton;

    [ButtonField("SendMessage")] [SerializeField]
    private Void sendMessageButton;

    public void StartServer()
    {
        _client = new Client();
        _localServer = new LocalServer(_client);
        _client.Server = _localServer;

        _localServer.StartBotGame();
    }

    public void SendMessage()
    {
        var message = new NextTurnMessage(1, 1);

        _client.Send(message);
    }
}
