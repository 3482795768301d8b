using System.Reflection;
using Xunit;

namespace JALDALIX.Tests
{
    /// <summary>JOBS.md 25: the local bot duel through the Server component's inspector buttons.</summary>
    [Collection("game")]
    public class LocalDuelTests
    {
        private readonly Game game;

        public LocalDuelTests(Game game) => this.game = game;

        [Fact]
        public void StartServerDealsTheUsersFiveCardsAndSendMessageReachesTheLocalServer()
        {
            game.StartFromLauncher();
            // The launcher leads to the login scene; Local_Server only exists once that scene has
            // loaded.
            Game.WaitUntil(() => UnityEngine.GameObject.Find("Local_Server") != null, "LoginScene");

            Game.Do("button Local_Server StartServer");
            Game.WaitForLog("Player draw 5 cards");
            for (int i = 1; i <= 5; i++) Assert.Contains("Card: card_id_" + i, Game.Log);
            // Exactly five user cards are logged, numbered from 1.
            Assert.DoesNotContain("Card: card_id_6", Game.Log);
            Assert.DoesNotContain(Game.Log, line => line.Contains("'new' keyword")); // the duel manager is made with new: no MonoBehaviour
            // The duel client sits in a private field, so reflection reads it on the main thread.
            // Player 1 is the bot.
            var bot = Game.OnMain(() => ((global::JALDALIX.Duel.Client)typeof(global::Server).GetField("_client", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(UnityEngine.GameObject.Find("Local_Server").GetComponent<global::Server>())).DuelManager.GetPlayerData(1));
            Assert.Equal(10, bot.Hands.Count); // the bot's draw is kept, only not logged

            Game.Do("button Local_Server SendMessage");
            Game.WaitForLog("Next turn message received: JALDALIX.Duel.NextTurnMessage");
        }
    }
}
