/*
 * Runs login, match creation, joining and match start against the local server, with the second
 * player as a bare Opponent socket client. AssertLobby waits until the lobby panels are fully
 * shown before it compares the four name and id texts. Messages between the game and the socket
 * are matched by op code: 2 asks for player data with a user id, 3 answers it, 4 starts the game,
 * and 36 and 37 carry deck and heroes once Play_Scene loads. Each Opponent is disposed, which
 * closes its socket and leaves the match.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Nakama;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace JALDALIX.Tests
{
    /// <summary>JOBS.md 2, 5, 6, 7: log in, create, join and start a match; the second player is a bare socket.</summary>
    [Collection("game")]
    public class LobbyTests
    {
        private readonly Game game;

        public LobbyTests(Game game) => this.game = game;

        /// <summary>
        /// Both are read from the UI texts, so they show what the menu displays after login, not
        /// what the server holds.
        /// </summary>
        private static string SelfName => Menu.Text("Player_Name_Text");
        private static string SelfId => Menu.Text("Player_Id_Text");

        private static void AssertLobby(string left, string leftId, string right, string rightId)
        {
            // Waits for the right name and for all three panels to reach alpha 1, so the texts
            // compared next are final.
            Game.WaitUntil(() => Menu.Text("Right_Player_Name_Text") == right && new[] { "Lobby_Panel", "Left_Player", "Right_Player" }
                .All(n => GameObject.Find(n).GetComponent<CanvasGroup>().alpha == 1), "the lobby showing both players, right: " + right);
            // The ids are shown with an "ID: " prefix, and this player is always on the left.
            Assert.Equal(new[] { left, "ID: " + leftId, right, "ID: " + rightId },
                new[] { "Left_Player_Name_Text", "Left_Player_Id_Text", "Right_Player_Name_Text", "Right_Player_Id_Text" }.Select(Menu.Text));
            // With an opponent present, the waiting panel no longer takes input.
            Assert.False(Menu.Group("Waiting_For_Opponent").interactable);
        }

        /// <summary>The game creates a match (5 heroes picked), the opponent joins it and the creator's lobby shows both.</summary>
        private Opponent CreateAndLetTheOpponentJoin()
        {
            Menu.ReadyWithFiveHeroes(game);
            Game.Do("click Create_Match_Button");
            // The ?. gives null until the room text exists; a created room id has six characters.
            Game.WaitUntil(() => Menu.Text("Room_Id_Text")?.Length == 6, "the created room");
            var opponent = new Opponent(game.Server);
            opponent.Enter(Menu.Text("Room_Id_Text"));
            // The game logs the join under the opponent's username before the lobby is checked.
            Game.WaitForLog(opponent.Session.Username + " joined the match");
            AssertLobby(SelfName, SelfId, opponent.Session.Username, opponent.Session.UserId);
            return opponent;
        }

        [Fact]
        public async Task LoginShowsThisDevicesUsernameAndUserId()
        {
            Menu.LogIn(game);
            var client = new Client("http", game.Server.Host, game.Server.Port, "defaultkey", HttpRequestAdapter.WithGzip());
            // Authenticating with the same device id returns the account the game logged in with.
            var account = await client.AuthenticateDeviceAsync(SystemInfo.deviceUniqueIdentifier); // the same device: the same account
            Assert.Equal((account.Username, account.UserId), (SelfName, SelfId));

            using var opponent = new Opponent(game.Server);
            // A new Opponent gets its own account, so its name differs from the game's.
            Assert.NotEqual(opponent.Session.Username, SelfName);
        }

        [Fact]
        public void CreateMatchIsRefusedUntilFiveHeroesThenOpensTheLobbyWithItsRoomAndARunningTimer()
        {
            Menu.LogIn(game);
            Menu.ChooseMode();
            Menu.Pick(Menu.Heroes.Take(4).ToArray());
            Game.Do("click Create_Match_Button"); // refused at once: CreateMatch names the room before its first await
            Assert.Equal("", Game.OnMain(() => NakamaServer.Instance.matchName)); // a serialized string: "" until named

            Menu.Pick(Menu.Heroes[4]);
            Game.Do("click Create_Match_Button");
            Game.WaitUntil(() => Menu.Group("Lobby_Panel").alpha == 1, "the lobby");
            var room = Game.OnMain(() => NakamaServer.Instance.matchName);
            // Six digits with no leading zero, from 100000 to 999999, which is also the format the
            // join tests draw.
            Assert.Matches("^[1-9][0-9]{5}$", room);
            Assert.Equal(room, Menu.Text("Room_Id_Text"));
            Assert.Contains("Match name: " + room, Game.Log);
            Assert.Equal(1, Menu.Group("Waiting_For_Opponent").alpha);
            Assert.Equal(SelfName, Menu.Text("Waiting_Username_Text"));
            // The waiting timer ends with 0:01 after about one second in the lobby.
            Game.WaitUntil(() => Menu.Text("Find_Match_Counter_Text")?.EndsWith("0:01") == true, "the waiting timer at 0:01");
            Menu.AssertNoErrors();
        }

        [Fact]
        public void WhenTheJoinerLeavesTheCreatorsLobbyWaitsAgainItsTimerFromZero()
        {
            Menu.ReadyWithFiveHeroes(game);
            Game.Do("click Create_Match_Button");
            // Waiting until 0:02 lets the later check tell a timer restarted at 0:00 from one
            // still running.
            Game.WaitUntil(() => Menu.Text("Find_Match_Counter_Text")?.EndsWith("\n0:02") == true, "the waiting timer at 0:02");
            var opponent = new Opponent(game.Server);
            opponent.Enter(Menu.Text("Room_Id_Text"));
            AssertLobby(SelfName, SelfId, opponent.Session.Username, opponent.Session.UserId);
            opponent.Dispose(); // its socket closes: it leaves the match
            // After the joiner leaves, the waiting panel returns with its timer reset to 0:00.
            Game.WaitUntil(() => Menu.Group("Waiting_For_Opponent").alpha == 1 && Menu.Text("Find_Match_Counter_Text").EndsWith("\n0:00"), "the waiting panel, its timer from 0:00");
            // Only this player remains in the server's player list.
            Assert.Equal(new[] { SelfName }, Game.OnMain(() => NakamaServer.Instance.playerList.players.Select(p => p.playerName).ToArray()));
            Menu.AssertNoErrors();
        }

        [Fact]
        public void TheCreatorSeesTheJoinerAndAnswersItsPlayerDataRequestWithItsOwn()
        {
            using var opponent = CreateAndLetTheOpponentJoin();
            opponent.Send(2, opponent.Session.UserId);
            // Op 2 carries the opponent's own id, and the game answers with op 3, a PlayerData
            // JSON with its own name and id.
            var answer = JsonUtility.FromJson<PlayerData>(opponent.WaitFor(3));
            Assert.Equal((SelfName, SelfId), (answer.playerName, answer.playerId));
        }

        [Theory]
        [InlineData("type Join_Match_Input {0}", "click Join_Match_Button")]
        [InlineData("click Open_Join_Room_Button", "type Join_Room_Input {0}", "click Join_Room_Button")]
        public void JoiningByRoomIdRequestsTheCreatorsDataAndShowsBothSelfOnTheLeft(params string[] commands)
        {
            Menu.LogIn(game);
            Menu.ChooseMode();
            using var opponent = new Opponent(game.Server);
            // Next's upper bound is exclusive, so the room is always six digits with a leading 1
            // to 9.
            var room = new System.Random().Next(100000, 1000000).ToString();
            // The opponent enters the room first, so the game's join finds it already there.
            opponent.Enter(room);

            // A reply mentioning "no active object" would mean a clicked or typed control was not
            // active.
            foreach (var command in commands) Assert.DoesNotContain("no active object", Game.Do(string.Format(command, room)));
            // The game asks for the creator's data with op 2 carrying the game's own id.
            Assert.Equal(SelfId, opponent.WaitFor(2)); // the joiner asks with its own id; the opponent answers op 3
            Game.WaitForLog($"Received Player Data - Username: {opponent.Session.Username}, User ID: {opponent.Session.UserId}");
            AssertLobby(SelfName, SelfId, opponent.Session.Username, opponent.Session.UserId);
            Assert.Equal(room, Menu.Text("Room_Id_Text"));
            Menu.AssertNoErrors();
        }

        [Theory]
        [InlineData("click Start_Game_Button")]
        [InlineData("button NakamaServer ServerRPC_StartMatch")]
        [InlineData(null)] // the opponent starts: op 4
        public void StartingTheGameLoadsPlaySceneOnBothSides(string command)
        {
            using var opponent = CreateAndLetTheOpponentJoin();
            // Without a command, the opponent starts the match itself with an empty op 4 message.
            if (command == null) opponent.Send(4, "");
            else
            {
                Game.Do(command);
                // Starting from the game sends the opponent an empty op 4 message.
                Assert.Equal("", opponent.WaitFor(4));
            }
            Game.WaitUntil(() => SceneManager.activeScene == "Play_Scene", "Play_Scene");
            // The menu object is gone after the load, but the NakamaServer object is still found.
            Assert.Null(Game.Find("Choose_Mode_Button"));
            Assert.NotNull(Game.Find("NakamaServer"));
            // the game's Play_Scene sends its deck and heroes; the opponent, loaded too, sends its own (the same ones)
            opponent.Send(36, opponent.WaitFor(36));
            opponent.Send(37, opponent.WaitFor(37));
            // The fifth picked hero appearing on the enemy side shows that the echoed heroes were
            // laid out.
            Game.WaitUntil(() => GameObject.Find("HeroCard_Enemy_" + Menu.Heroes[4]) != null, "the loaded scene's heroes laid out");
            Menu.AssertNoErrors();
        }

        [Fact]
        public void SeeUserPresencesLogsThePlayersTheJoinAnswerListed()
        {
            Menu.LogIn(game);
            Menu.ChooseMode();
            using var opponent = new Opponent(game.Server);
            var room = new System.Random().Next(100000, 1000000).ToString();
            opponent.Enter(room);
            Game.Do("type Join_Match_Input " + room);
            Game.Do("click Join_Match_Button");
            // The joiner logs itself as joined; the presences come from the join answer.
            Game.WaitForLog(SelfName + " joined the match");
            Game.Do("button NakamaServer SeeUserPresences"); // match.Presences: the others in the match when it was joined
            // The opponent, already in the room, is listed as player 1; the log line must appear
            // within 5 seconds.
            Game.WaitForLog("Player 1 " + opponent.Session.Username, 5);
        }
    }
}
