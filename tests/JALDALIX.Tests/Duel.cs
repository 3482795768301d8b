using System;
using System.Linq;
using Cards;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace JALDALIX.Tests
{
    /// <summary>A duel in Play_Scene: the first player is the game driven by the player's commands, the second a
    /// bare socket that sends what the game sends at each step of a round.</summary>
    public sealed class Duel : IDisposable
    {
        /// <summary>The opponent's deck, in the order it says it shuffled it: it knows which cards it holds.</summary>
        public static readonly string[] OpponentDeck = Scenes.Deck().ToArray();

        public readonly Opponent Opponent;
        public readonly string[] Heroes;
        public readonly string[] OpponentHeroes;

        /// <summary>From the launcher to Play_Scene with both sides' heroes laid out; STACKED cards are dealt first.</summary>
        public Duel(Game game, string[] heroes, string[] opponentHeroes, params string[] stacked)
        {
            Heroes = heroes;
            OpponentHeroes = opponentHeroes;
            Menu.LogIn(game);
            Menu.ChooseMode();
            Menu.Pick(heroes);
            Game.Do("click Create_Match_Button");
            Game.WaitUntil(() => NakamaServer.Instance.matchName != "", "a match");
            Opponent = new Opponent(game.Server);
            Opponent.Enter(Game.OnMain(() => NakamaServer.Instance.matchName));
            Game.WaitUntil(() => NakamaServer.Instance.playerList.players.Count == 2, "the opponent in the lobby");
            Opponent.Send(4, "");
            Game.WaitUntil(() => GameManager.Instance != null, "Play_Scene");
            // the heroes at once: the game lays both sides' out 2 s after Play_Scene starts
            Opponent.Send(37, "{\"heroCardDataList\":[" + string.Join(",", opponentHeroes.Select(c => $"\"{c}\"")) + "]}");
            Game.WaitUntil(() => Opponent.Pending(36), "Play_Scene's shuffled deck");
            Game.OnMain(() =>
            {
                var deck = GameManager.Instance.cardDataListFirst;
                var front = stacked.Select(name => deck.Find(c => c.name == name)).ToList();
                deck.RemoveAll(front.Contains);
                deck.InsertRange(0, front);
                return 0;
            });
            Opponent.Send(36, "{\"list\":[" + string.Join(",", OpponentDeck.Select(c => $"\"{c}\"")) + "]}");
            Game.WaitUntil(() => Hero(heroes[4]) != null && Hero(opponentHeroes[4], false) != null, "the heroes laid out");
        }

        public static HeroCard Hero(string name, bool player = true) =>
            GameObject.Find($"HeroCard_{(player ? "Player" : "Enemy")}_{name}")?.GetComponent<HeroCard>();

        public static global::Phase Phase => Game.OnMain(() => TurnManager.Instance.currentPhase);
        public static bool MyTurn => Game.OnMain(() => TurnManager.Instance.IsMyTurn());
        public static int Power(bool player = true) => Game.OnMain(() => (player ? CombatManager.Instance.playerPower : CombatManager.Instance.opponentPower).Power());
        public static int Health(bool player = true) => Game.OnMain(() => player ? HealthManager.Instance.GetPlayersHealth() : HealthManager.Instance.GetOpponentsHealth());
        public static string Notice => Menu.Text("Notification_Message");

        /// <summary>The inspector's first draw: both sides draw 6, the phase moves on to PreCombat.</summary>
        public void FirstDraw()
        {
            Game.Do("button NakamaServer ServerRPC_DrawCard");
            Game.WaitUntil(() => TurnManager.Instance.currentPhase == global::Phase.PreCombat
                                 && HandCount(true) == 6 && HandCount(false) == 6, "the first draw");
        }

        public static int HandCount(bool player) =>
            GameObject.Find(player ? "Hand (Player)" : "Hand (Enemy)").transform.Cast<Transform>().Count(c => c.CompareTag("Slot"));

        /// <summary>The inspector's coin: the opponent answers each roll with a lower number where it can, so the
        /// game acts first (a tie makes the game roll again).</summary>
        public void DiceGameFirst()
        {
            Game.Do("button NakamaServer ServerRPC_FlipCoin");
            for (int roll = 0; roll < 8 && !MyTurn; roll++)
            {
                if (!Opponent.TryWaitFor(14, 8, out var number)) continue;
                Opponent.Send(14, (int.Parse(number) > 1 ? int.Parse(number) - 1 : 1).ToString());
                Game.WaitUntil(() => TurnManager.Instance.IsMyTurn() || Opponent.Pending(14), "the dice", 8);
            }
            Assert.True(MyTurn);
        }

        /// <summary>PreCombat: the game picks HERO and passes (then PASSED runs), the opponent picks its hero: NumberCard phase, the game's turn.</summary>
        public void ChooseHeroes(string hero, string opponentHero, Action passed = null)
        {
            Game.Do("click HeroCard_Player_" + hero);
            Game.Do("click Switch_Turn_Button");
            Opponent.WaitFor(12);
            passed?.Invoke();
            Opponent.Send(23, $"{{\"name\":\"{opponentHero}\",\"cardType\":2}}");
            Opponent.Send(21, "true");
            Opponent.Send(12, "{\"isMyTurn\":true}");
            Opponent.Send(20, "");
            Game.WaitUntil(() => TurnManager.Instance.currentPhase == global::Phase.NumberCard && TurnManager.Instance.IsMyTurn(), "the NumberCard phase");
        }

        /// <summary>From the start to the NumberCard phase, the game acting first.</summary>
        public void ToNumberPhase()
        {
            FirstDraw();
            DiceGameFirst();
            ChooseHeroes(Heroes[0], OpponentHeroes[0]);
        }

        /// <summary>The game passes, the opponent completes the phase too and hands the turn back: next phase.</summary>
        public void BothPass()
        {
            var next = (global::Phase)(((int)Phase + 1) % Enum.GetValues(typeof(global::Phase)).Length);
            Game.Do("click Switch_Turn_Button");
            Opponent.WaitFor(12);
            Opponent.Send(21, "true");
            Opponent.Send(20, "");
            Opponent.Send(12, "{\"isMyTurn\":true}");
            Game.WaitUntil(() => TurnManager.Instance.currentPhase == next && TurnManager.Instance.IsMyTurn(), next + " phase, the game's turn");
        }

        /// <summary>Drags a hand card onto the deal section and waits while it moves to its holder.</summary>
        public static void Play(string card)
        {
            Game.Do($"drag {card} Card_Deal_Section");
            Game.WaitUntil(() => !GameObject.Find(card).transform.parent.parent.name.Contains("Temp_Holder"), card + " placed");
        }

        /// <summary>The opponent plays one of its number cards: the game mirrors it from the opponent's hand.</summary>
        public void OpponentPlaysNumber(Trait trait, int power)
        {
            int id = Array.IndexOf(OpponentDeck, $"Number_{trait}_{power}") + 1;
            Opponent.Send(5, $"{{\"cardType\":0,\"trait\":[{(int)trait}],\"power\":{power},\"name\":\"NumberCard\",\"id\":{id},"
                             + "\"parentName\":\"Number_Card_Holder (Player)\",\"isPlayer\":true}");
        }

        /// <summary>Spell phase to the next round: chain, combat (the opponent's side of it too), draw, PreCombat.</summary>
        public void ToNextRound()
        {
            BothPass();
            ThroughCombat();
            Opponent.Send(20, "");
            Game.WaitUntil(() => TurnManager.Instance.currentPhase == global::Phase.PreCombat, "the next round", 15);
        }

        /// <summary>The Effect phase's chain resolved, combat; its end (the game's op 20) leaves nothing of it running on.</summary>
        public void ThroughCombat()
        {
            Game.WaitUntil(() => TurnManager.Instance.currentPhase == global::Phase.CombatCalculation, "combat after the chain", 15);
            Opponent.WaitFor(20, 15);
        }

        /// <summary>Where a card stands: the name of the object holding its root (a hand, a holder, a graveyard).</summary>
        public static string Place(string card) => Game.OnMain(() => GameObject.Find(card)?.transform.parent.parent.name);

        /// <summary>The opponent hands back the turn an effect passed to it.</summary>
        public void TurnBack()
        {
            Opponent.WaitFor(12);
            Opponent.Send(12, "{\"isMyTurn\":true}");
            Game.WaitUntil(() => TurnManager.Instance.IsMyTurn(), "the turn back");
        }

        /// <summary>The first message with this op code that contains PART (others of that op code before it are dropped).</summary>
        public string Received(long op, string part)
        {
            while (true)
            {
                var data = Opponent.WaitFor(op, 15);
                if (data.Contains(part)) return data;
            }
        }

        /// <summary>Clicks a hero or a set spell and waits for its skill popup.</summary>
        public static void Skill(string card)
        {
            Game.Do("click " + card);
            Game.WaitUntil(() => SkillPopupCanvas.Instance.selectedCard != null && SkillPopupCanvas.Instance.selectedCard.name == card, card + "'s popup");
        }

        /// <summary>The opponent's deck starts with CARDS until the result is disposed (the deck is shared by every duel).</summary>
        public static IDisposable OpponentStacks(params string[] cards)
        {
            var before = (string[])OpponentDeck.Clone();
            cards.Concat(before.Except(cards)).ToArray().CopyTo(OpponentDeck, 0);
            return new Undo(() => before.CopyTo(OpponentDeck, 0));
        }

        private sealed class Undo : IDisposable
        {
            private readonly Action undo;
            public Undo(Action undo) => this.undo = undo;
            public void Dispose() => undo();
        }

        public void Dispose() => Opponent?.Dispose();
    }
}
