using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Nakama;
using TMPro;
using UnityEngine;
using Xunit;

namespace JALDALIX.Tests
{
    /// <summary>The second player as a bare NakamaClient socket, speaking the game's op codes. Its events come on
    /// the socket's receive thread: what it receives is queued and waited for with a timeout.</summary>
    public sealed class Opponent : IDisposable
    {
        public readonly ISession Session;
        public IMatch Match { get; private set; }
        private readonly ISocket socket;
        private readonly List<(long op, string data)> received = new List<(long, string)>();

        public Opponent(Uri server)
        {
            // Each Opponent makes its own client, session and socket to the same host and port as
            // the game.
            var client = new Client("http", server.Host, server.Port, "defaultkey", HttpRequestAdapter.WithGzip());
            socket = Socket.From(client, new WebSocketStdlibAdapter());
            // The handler is attached before the socket connects, so no match state that comes
            // after connecting is missed.
            socket.ReceivedMatchState += state =>
            {
                var data = Encoding.UTF8.GetString(state.State);
                // A request carrying this opponent's own user id is not answered. Any other op 2
                // gets its name and id back as op 3.
                if (state.OpCode == 2 && data != Session.UserId) // a player data request: answer as the game does
                    _ = socket.SendMatchStateAsync(Match.Id, 3, $"{{\"playerName\":\"{Session.Username}\",\"playerId\":\"{Session.UserId}\"}}");
                // Every message is queued, answered ones too. PulseAll wakes each TryWaitFor
                // blocked on the list.
                lock (received)
                {
                    received.Add((state.OpCode, data));
                    Monitor.PulseAll(received);
                }
            };
            // A new device id per instance gives a new account, so two opponents never share a
            // user.
            Session = Sync(() => client.AuthenticateDeviceAsync(Guid.NewGuid().ToString()));
            Sync(() => socket.ConnectAsync(Session, true));
        }

        /// <summary>Creates the named match, or joins it when it exists (as the game does).</summary>
        public void Enter(string room) => Match = Sync(() => socket.CreateMatchAsync(room));

        public void Send(long op, string data) => Sync(() => socket.SendMatchStateAsync(Match.Id, op, data));

        /// <summary>Takes the data of the first received message with this op code (others stay queued).</summary>
        public bool TryWaitFor(long op, double seconds, out string data)
        {
            // The deadline is fixed once, so wakes for other op codes do not extend the wait.
            var until = DateTime.UtcNow.AddSeconds(seconds);
            lock (received)
            {
                while (true)
                {
                    // This takes the earliest message with that op code and keeps the order of the
                    // rest.
                    int at = received.FindIndex(m => m.op == op);
                    if (at >= 0)
                    {
                        data = received[at].data;
                        received.RemoveAt(at);
                        return true;
                    }
                    var left = until - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) { data = null; return false; }
                    // Wait releases the lock until a pulse comes or the time left runs out. Then
                    // the list is searched again.
                    Monitor.Wait(received, left);
                }
            }
        }

        public string WaitFor(long op, double seconds = 10) =>
            TryWaitFor(op, seconds, out var data) ? data : throw new TimeoutException("the opponent waited in vain for op " + op);

        /// <summary>Whether a message with this op code has come and not been taken yet.</summary>
        public bool Pending(long op)
        {
            lock (received) return received.Any(m => m.op == op);
        }

        private static T Sync<T>(Func<Task<T>> call)
        {
            // Task.Run starts the call off the caller's thread. After 15 s a TimeoutException is
            // thrown instead of blocking further.
            var task = Task.Run(call);
            return task.Wait(TimeSpan.FromSeconds(15)) ? task.Result : throw new TimeoutException("the opponent's socket did not answer");
        }

        private static void Sync(Func<Task> call) => Sync(async () => { await call(); return 0; });

        public void Dispose()
        {
            // Closing waits at most 5 s, and an AggregateException from the close is ignored, so a
            // failed close does not fail the test.
            try { socket.CloseAsync().Wait(TimeSpan.FromSeconds(5)); } catch (AggregateException) { }
        }
    }

    /// <summary>The first player's steps through the menu, with the game's own code.</summary>
    public static class Menu
    {
        /// <summary>
        /// Null when the object or its text component is missing.
        /// </summary>
        public static string Text(string name) => Game.OnMain(() => GameObject.Find(name)?.GetComponent<TMP_Text>()?.text);

        public static CanvasGroup Group(string name) => Game.OnMain(() => GameObject.Find(name).GetComponent<CanvasGroup>());

        /// <summary>From the launcher to a logged-in LoginScene (NakamaServer.Instance is the new one).</summary>
        public static void LogIn(Game game)
        {
            // a login still under way from before (NakamaServer.Awake awaits it, then sets Instance) must not land after the new one
            Game.WaitUntil(LoggedIn, "the previous login to end");
            game.StartFromLauncher();
            // This waits for the new NakamaServer object to exist and for Instance to be its
            // component.
            Game.WaitUntil(() => GameObject.Find("NakamaServer") != null && LoggedIn(), "log in");
        }

        /// <summary>
        /// True when no NakamaServer object exists or Instance belongs to it. False while Instance
        /// is still another component.
        /// </summary>
        private static bool LoggedIn() => !(GameObject.Find("NakamaServer") is GameObject go) || NakamaServer.Instance == go.GetComponent<NakamaServer>();

        public static void ChooseMode()
        {
            Game.Do("click Choose_Mode_Button");
            Game.WaitUntil(() => GameObject.Find("Body_Mode").GetComponent<CanvasGroup>().interactable, "the mode body");
        }

        public static readonly string[] Heroes = { "ChauPhongMa", "AnLacTru", "NgoCong", "TamViHo", "SonDaNhan", "CuuDaTuong" };

        public static void Pick(params string[] heroes)
        {
            foreach (var hero in heroes) Game.Do("click Hero_" + hero);
        }

        public static int Picked() => Game.OnMain(() => PlayerDeckManager.Instance.cardScriptableObjectsList.Count);

        /// <summary>Log in, choose mode, pick 5 heroes: the lobby's starting point.</summary>
        public static void ReadyWithFiveHeroes(Game game)
        {
            LogIn(game);
            ChooseMode();
            Pick(Heroes.Take(5).ToArray());
        }

        public static void AssertNoErrors()
        {
            // Every log line starting with Exception or Error fails the test, and all of them are
            // listed in the message.
            var errors = Game.Log.Where(l => l.StartsWith("Exception") || l.StartsWith("Error")).ToList();
            if (errors.Count > 0) Assert.Fail(string.Join("\n", errors));
        }
    }
}
