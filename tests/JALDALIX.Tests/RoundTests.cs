/*
 * Tests of one round's spells, hero skills, chain, combat and upkeep, driven through the running
 * game by Duel helpers and scene lookups while Duel's Opponent socket plays the second player with
 * numbered op codes. Each test builds a Duel from the two fixed hero lists plus named cards,
 * plays, often moves to the NumberCard phase and passes both turns, then checks notices, card
 * places, powers, health and the messages the opponent receives. The "game" collection makes xUnit
 * run these tests one at a time on the one shared Game fixture.
 */
using System.Linq;
using Cards;
using UnityEngine;
using Xunit;

namespace JALDALIX.Tests
{
    /// <summary>JOBS.md 14-18: spells, hero skills, the chain, combat and the next round's upkeep.</summary>
    [Collection("game")]
    public class RoundTests
    {
        /// <summary>
        /// The first player's five heroes, passed to every Duel; Theirs below is the opponent's
        /// five.
        /// </summary>
        private static readonly string[] Mine = { "CuuDaTuong", "KhuongLangThan", "NgoCong", "TamViHo", "AnLacTru" };
        private static readonly string[] Theirs = { "BichGiangQuyLao", "TruongXuanLoc", "TienLinhMoc", "DuongThienDieu", "ChauPhongMa" };
        private readonly Game game;

        /// <summary>
        /// xUnit hands in the shared Game fixture of the "game" collection.
        /// </summary>
        public RoundTests(Game game) => this.game = game;

        [Fact]
        public void BurstSpellsActAtOnceQuickSpellsWaitARoundAndDebuffedCardsAreRefused()
        {
            // The names after the hero lists are the cards the test later finds as
            // NumberCard_Player_... and SpellCard_Player_...; the using scope disposes the duel
            // when the test ends, on a failed assert as well.
            using var duel = new Duel(game, Mine, Theirs, "Number_Human_3", "GuongPhanChieu", "SongLoiKiem", "TangMocThuong");
            duel.ToNumberPhase();
            Duel.Play("NumberCard_Player_Human_3");
            Duel.Play("SpellCard_Player_GuongPhanChieu"); // a spell in the NumberCard phase: back to hand
            Assert.Equal("Hand (Player)", Duel.Place("SpellCard_Player_GuongPhanChieu"));
            // After both pass the phase leaves NumberCard, so the same spell that came back to
            // hand is now accepted.
            duel.BothPass();

            Duel.Play("SpellCard_Player_GuongPhanChieu"); // burst: acts when dropped, then the graveyard
            Game.WaitUntil(() => Duel.Place("SpellCard_Player_GuongPhanChieu") == "Graveyard (Player)", "the graveyard", 10);
            // WaitFor throws a TimeoutException if op 24 naming the spell does not reach the
            // opponent within 10 seconds.
            Assert.Contains("GuongPhanChieu", duel.Opponent.WaitFor(24));
            duel.TurnBack();

            Duel.Play("SpellCard_Player_SongLoiKiem"); // quick: set, not used
            Game.WaitUntil(() => Duel.Place("SpellCard_Player_SongLoiKiem") == "Spell_Card_Holder (Player)", "the spell set");
            Game.Do("click SpellCard_Player_SongLoiKiem");
            // The quick spell was set this round, so clicking it is refused; the notice is read
            // right after the click.
            Assert.Equal("You must wait for 1 round to use this card", Duel.Notice);

            // Op 25 gives the player's cards a debuff; its turnRemaining of 2 shows as "for 2
            // rounds" in the refusal notice.
            duel.Opponent.Send(25, "{\"free\":false,\"turnRemaining\":2,\"conditionName\":\"Disables from using Spell Cards\"}");
            // The debuff arrives through the opponent's socket asynchronously, so the test waits
            // for it before playing, or Play would still see no debuff.
            Game.WaitUntil(() => GameObject.Find("SpellCard_Player_TangMocThuong").GetComponent<Card>().cardData.cardDebuffList.Count == 1, "the debuff");
            Duel.Play("SpellCard_Player_TangMocThuong");
            Assert.Equal("This card got Disables from using Spell Cards for 2 rounds", Duel.Notice);
            Assert.Equal("Hand (Player)", Duel.Place("SpellCard_Player_TangMocThuong"));
        }

        [Fact]
        public void HeroSkillIsRefusedWithoutANumberCardOfItsTrait()
        {
            using var duel = new Duel(game, Mine, Theirs, "Number_Human_3", "Number_Demon_2");
            duel.ToNumberPhase();
            // Only the Demon card is played, so no Number card of CuuDaTuong's trait is on the
            // field.
            Duel.Play("NumberCard_Player_Demon_2");
            duel.BothPass();
            Game.Do("click HeroCard_Player_CuuDaTuong"); // no card of its trait: no skill
            // Alpha 0 means the skill popup never opened, and the phase text shows the turn did
            // not move on.
            Assert.Equal(0f, Game.OnMain(() => GameObject.Find("Skill_Popup_Canvas").GetComponent<CanvasGroup>().alpha));
            Assert.Contains("Phase: SpellCard", Menu.Text("Phase_Text"));
        }

        [Fact]
        public void HeroSkillsNeedTheirCardsThenConfirmRunsTheEffectAndPassesTheTurn()
        {
            using var duel = new Duel(game, Mine, Theirs, "Number_Human_3");
            duel.ToNumberPhase();
            Duel.Play("NumberCard_Player_Human_3");
            duel.BothPass();
            Game.Do("click HeroCard_Player_CuuDaTuong");
            Game.WaitUntil(() => Menu.Text("Skill_Popup_Main_Skill_Text").StartsWith("Main skill:"), "the skill popup");
            Game.Do("click Confirm_Button");
            // CuuDaTuong: + the Human heroes of both sides (CuuDaTuong, KhuongLangThan, AnLacTru)
            Game.WaitUntil(() => CombatManager.Instance.playerPower.Power() == 6, "the effect", 10);
            Assert.Contains("\"changedPlayerPowerValue\":3", duel.Opponent.WaitFor(18));
            Game.WaitUntil(() => !TurnManager.Instance.IsMyTurn(), "the turn passing");
        }

        [Fact]
        public void ChainedEffectsResolveLastInFirstOutThenCombat()
        {
            using var duel = new Duel(game, Mine, Theirs, "Number_Human_3");
            duel.ToNumberPhase();
            Duel.Play("NumberCard_Player_Human_3");
            duel.BothPass();
            Game.Do("click HeroCard_Player_CuuDaTuong");
            // Chain instead of Confirm puts the skill on the chain; op 19 tells the opponent, with
            // cardType 2 for a hero card.
            Game.Do("click Chain_Button");
            var chained = duel.Opponent.WaitFor(19);
            Assert.Contains("CuuDaTuong", chained);
            Assert.Contains("\"cardType\":2", chained);
            // The opponent's own hero effect goes on top of the chain, so the list holds two
            // effects.
            duel.Opponent.Send(19, "{\"name\":\"TruongXuanLoc\",\"cardType\":2,\"isPlayer\":true}");
            Game.WaitUntil(() => ChainManager.Instance.cardEffectsList.Count == 2, "the opponent's chained effect");
            // Clearing the log leaves only the lines from resolving this chain, so the two IndexOf
            // calls compare its animations; TruongXuanLoc, chained last, must animate first.
            Game.Log.Clear();
            duel.BothPass();
            Game.WaitUntil(() => TurnManager.Instance.currentPhase == global::Phase.CombatCalculation, "combat after the chain", 30);
            var log = Game.Log.ToList();
            Assert.True(log.IndexOf("TruongXuanLoc start perform effect animation") < log.IndexOf("CuuDaTuong start perform effect animation"));
            Assert.Equal(6, Duel.Power());
        }
    
        [Fact]
        public void HigherPowerWinsTheLoserLosesTheDifferenceAndItsHeroALifeThenTheNextRoundDraws()
        {
            using var duel = new Duel(game, Mine, Theirs, "Number_Human_3");
            duel.ToNumberPhase();
            Duel.Play("NumberCard_Player_Human_3");
            // The player's 3 against the opponent's 5.
            duel.OpponentPlaysNumber(Trait.Dragon, 5);
            duel.BothPass();
            duel.ToNextRound();
            // The player loses the difference, 5 - 3 = 2, so 30 becomes 28, and its hero drops
            // from 3 to 2; the winner keeps 30 and its hero 3.
            Assert.Equal(28, Duel.Health());
            Assert.Equal(30, Duel.Health(false));
            Assert.Equal(2, Game.OnMain(() => Duel.Hero("CuuDaTuong").cardData.health));
            Assert.Equal(3, Game.OnMain(() => Duel.Hero("BichGiangQuyLao", false).cardData.health));
            Assert.Equal((0, 0), (Duel.Power(), Duel.Power(false)));
            Game.WaitUntil(() => Duel.HandCount(true) == 6 && Duel.HandCount(false) == 6, "one card drawn by each");
        }

        [Fact]
        public void ProtectionCancelsDamageAndADeadCombatHeroLosesTheFullPower()
        {
            using var duel = new Duel(game, Mine, Theirs, "Number_Human_3");
            duel.ToNumberPhase();
            Duel.Play("NumberCard_Player_Human_3");
            // Op 33 with true protects the opponent for this round, so the player's 3 does no
            // damage and its health stays 30.
            duel.Opponent.Send(33, "true"); // the opponent's protection field
            duel.BothPass();
            duel.ToNextRound();
            Assert.Equal(30, Duel.Health(false));
            Assert.False(Game.OnMain(() => HealthManager.Instance.opponentHealth.isProtected), "protection lasts one round");

            duel.ChooseHeroes("KhuongLangThan", "BichGiangQuyLao");
            // Round two: the opponent plays 6 against no Number card of the player's.
            duel.OpponentPlaysNumber(Trait.Dragon, 6);
            // Op 24 is an opponent hero effect aimed at the player's side that kills
            // KhuongLangThan, the player's combat hero.
            duel.Opponent.Send(24, "{\"cardType\":2,\"trait\":[1],\"name\":\"KhuongLangThan\",\"isPlayer\":false}");
            Game.WaitUntil(() => Duel.Hero("KhuongLangThan").isDead, "the combat hero's death");
            duel.BothPass();
            duel.ToNextRound();
            // The player loses the full 6: 30 - 6 = 24.
            Assert.Equal(24, Duel.Health());
        }

        [Fact]
        public void NewRoundResetsPowerAndProtectionCountsDownDebuffsAndReadiesSetSpells()
        {
            using var duel = new Duel(game, Mine, Theirs, "Number_Human_3", "SongLoiKiem", "Number_Dragon_1", "Number_Dragon_2",
                "Number_Dragon_3", "Number_Dragon_4", "Number_Human_5");
            duel.ToNumberPhase();
            Duel.Play("NumberCard_Player_Human_3");
            // HeroCard_Enemy_CuuDaTuong is, from the opponent's side, the player's CuuDaTuong; its
            // stun of 4 rounds counts down to 3 at the next round's upkeep.
            duel.Opponent.Send(27, "{\"cardName\":\"HeroCard_Enemy_CuuDaTuong\",\"debuff\":{\"free\":false,\"turnRemaining\":4,\"conditionName\":\"stunned\"}}");
            duel.BothPass();
            // SongLoiKiem is set in round one so it is ready in round two.
            Duel.Play("SpellCard_Player_SongLoiKiem");
            Game.WaitUntil(() => Duel.Place("SpellCard_Player_SongLoiKiem") == "Spell_Card_Holder (Player)", "the spell set");
            duel.ToNextRound();

            Assert.Equal((0, 0), (Duel.Power(), Duel.Power(false)));
            Assert.Equal(3, Game.OnMain(() => Duel.Hero("CuuDaTuong").cardData.cardDebuffList[0].turnRemaining));
            Game.Do("click HeroCard_Player_CuuDaTuong");
            Assert.Equal("This card got stunned for 3 rounds", Duel.Notice);

            duel.ChooseHeroes("KhuongLangThan", "BichGiangQuyLao");
            Duel.Play("NumberCard_Player_Human_5");
            duel.BothPass();
            Game.Do("click SpellCard_Player_SongLoiKiem");
            Game.Do("click Confirm_Button");
            // Human_5 gives 5; the set spell brings the power to 10.
            Game.WaitUntil(() => CombatManager.Instance.playerPower.Power() == 10, "the set spell used a round later", 10);
            // Op 29 tells the opponent the set spell was turned over, with cardType 1 for a spell.
            var flipped = duel.Opponent.WaitFor(29);
            Assert.Contains("SongLoiKiem", flipped);
            Assert.Contains("\"cardType\":1", flipped);
        }
    }
}
