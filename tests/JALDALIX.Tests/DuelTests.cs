using System.Linq;
using Cards;
using UnityEngine;
using Xunit;

namespace JALDALIX.Tests
{
    /// <summary>JOBS.md 9-13: the duel's flow from decks to number cards, between the game and a bare socket.</summary>
    [Collection("game")]
    public class DuelTests
    {
        private static readonly string[] Mine = { "CuuDaTuong", "KhuongLangThan", "NgoCong", "TamViHo", "AnLacTru" };
        private static readonly string[] Theirs = { "SonDaNhan", "SongHaiNgu", "TienLinhMoc", "DuongThienDieu", "ChauPhongMa" };
        private readonly Game game;

        public DuelTests(Game game) => this.game = game;

        [Fact]
        public void DecksAndHeroesAreExchangedAndLaidOut()
        {
            using var duel = new Duel(game, Mine, Theirs);
            var deck = duel.Opponent.WaitFor(36);
            Assert.Equal(Duel.OpponentDeck.OrderBy(c => c), System.Text.Json.JsonDocument.Parse(deck).RootElement
                .GetProperty("list").EnumerateArray().Select(e => e.GetString()).OrderBy(c => c));
            Assert.Contains("\"CuuDaTuong\"", duel.Opponent.WaitFor(37));
            foreach (var hero in Mine) Assert.Equal("3", Menu.Text($"HeroCard_Player_{hero}") ?? HealthText(hero, true));
            foreach (var hero in Theirs) Assert.Equal("3", HealthText(hero, false));
            Menu.AssertNoErrors();
        }

        private static string HealthText(string hero, bool player) => Game.OnMain(() =>
            Duel.Hero(hero, player).slot.cardVisual.CardSprite().transform.Find("Health_Text").GetComponent<TMPro.TMP_Text>().text);

        [Fact]
        public void FirstDrawDealsSixCardsToEachSideAndMovesToPreCombat()
        {
            using var duel = new Duel(game, Mine, Theirs);
            duel.FirstDraw();
            duel.Opponent.WaitFor(6);
            Assert.Equal(global::Phase.PreCombat, Duel.Phase);
            var expected = Duel.OpponentDeck.Take(6).Select(c => c.StartsWith("Number_") ? "NumberCard_Enemy_" + c.Substring(7) : "SpellCard_Enemy_" + c);
            Game.WaitUntil(() => expected.SequenceEqual(GameObject.Find("Hand (Enemy)").transform.Cast<Transform>()
                .Where(c => c.CompareTag("Slot")).Select(c => c.GetChild(0).name)), "the opponent's six cards, face down, in its order");
        }

        [Fact]
        public void DiceDecideWhoActsFirstAndATieRerolls()
        {
            using var duel = new Duel(game, Mine, Theirs);
            duel.FirstDraw();
            Game.Do("button NakamaServer ServerRPC_FlipCoin");
            var first = duel.Opponent.WaitFor(14);
            duel.Opponent.Send(14, first); // the same number: a tie
            Game.WaitUntil(() => Duel.Notice == "Draw, must reroll", "the tie");
            Assert.False(Duel.MyTurn);
            int reroll = int.Parse(duel.Opponent.WaitFor(14));
            bool opponentHigher = reroll < 6;
            duel.Opponent.Send(14, opponentHigher ? "6" : "5");
            Game.WaitUntil(() => Duel.Notice == (opponentHigher ? "Opponent act first" : "You act first"), "the dice result");
            Assert.Equal(!opponentHigher, Duel.MyTurn);
        }

        [Fact]
        public void CombatHeroesAreChosenInTurnAndADeadHeroIsRefused()
        {
            using var duel = new Duel(game, Mine, Theirs);
            duel.FirstDraw();
            duel.DiceGameFirst();
            // the opponent's spell kills one of the game's heroes (as TangMocThuong does): it is dead and refused
            duel.Opponent.Send(24, "{\"cardType\":2,\"trait\":[1],\"name\":\"AnLacTru\",\"isPlayer\":false}");
            Game.WaitUntil(() => Duel.Hero("AnLacTru").isDead, "the hero's death");
            Game.Do("click HeroCard_Player_AnLacTru");
            Game.WaitUntil(() => Duel.Notice == "This hero is dead", "the refusal");
            Assert.Null(Game.OnMain(() => CombatManager.Instance.GetPlayerHeroCard()));

            Game.WaitUntil(() => TurnIcon() == (0f, false), "the player's turn icon");
            duel.ChooseHeroes("CuuDaTuong", "SongHaiNgu", () => Game.WaitUntil(() => TurnIcon() == (180f, true), "the icon turned to the opponent"));
            Game.WaitUntil(() => TurnIcon() == (0f, false), "the icon turned back to the player");
            Assert.Equal("CuuDaTuong", Game.OnMain(() => CombatManager.Instance.GetPlayerHeroCard().cardData.name));
            Assert.Equal("SongHaiNgu", Game.OnMain(() => CombatManager.Instance.GetOpponentHeroCard().cardData.name));
            var selected = duel.Opponent.WaitFor(23);
            Assert.Contains("CuuDaTuong", selected);
            Assert.Contains("\"cardType\":2", selected); // enums as the numbers the receiver's JsonUtility reads
        }

        private static (float, bool) TurnIcon() =>
            (GameObject.Find("Turn_Icon").transform.localEulerAngles.y, GameObject.Find("Opponent_Turn_Icon").GetComponent<UnityEngine.UI.Image>().enabled);

        [Fact]
        public void NumberCardsRaisePowerOnBothSidesAndTheirRulesRefuseTheRest()
        {
            using var duel = new Duel(game, Mine, Theirs, "Number_Human_3", "Number_Human_1", "Number_Demon_1", "Number_Human_2");
            duel.FirstDraw();
            duel.DiceGameFirst();
            Duel.Play("NumberCard_Player_Human_3"); // wrong phase: back to hand
            Assert.Equal(0, Duel.Power());
            duel.ChooseHeroes("KhuongLangThan", "SonDaNhan");

            Duel.Play("NumberCard_Player_Human_3");
            Assert.Equal(3, Duel.Power());
            Assert.Contains("\"power\":3", duel.Opponent.WaitFor(5));
            Duel.Play("NumberCard_Player_Human_1"); // a second card only as a basic pair
            Assert.Equal(3, Duel.Power());
            Assert.False(Game.OnMain(() => // NumberSection: a 1 then a 3 of the hero's trait is no pair of ones
            {
                var section = Object.FindObjectOfType<NumberSection>();
                section.numberCards = new[] { "Human_1", "Human_3" }.Select(n => GameObject.Find("NumberCard_Player_" + n).GetComponent<NumberCard>()).ToList();
                return section.PairOf1();
            }));

            duel.OpponentPlaysNumber(Trait.Dragon, 4);
            Game.WaitUntil(() => CombatManager.Instance.opponentPower.Power() == 4, "the opponent's card mirrored");
            Game.WaitUntil(() => GameObject.Find("NumberCard_Enemy_Dragon_4").transform.parent.parent.name == "Number_Card_Holder (Enemy)", "the card on the opponent's holder");
        }
    }
}
