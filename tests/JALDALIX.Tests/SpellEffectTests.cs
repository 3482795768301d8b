/*
 * Drives full duels through the game and checks what each spell does: its effect on powers,
 * health, heroes and cards, and the messages the opponent's socket receives. Each test builds a
 * Duel from the two hero lineups and a list of stacked card names, then steps through phases with
 * plays, passes and clicks. SetForNextRound and ChainedOnTienLinhMoc prepare a spell set in round
 * one for use in the following round, and CreateAndPlay handles the two hero skills that create a
 * protecting card. The game is shared through an xUnit collection fixture, so tests in the "game"
 * collection run one after another rather than in parallel.
 */
using Cards;
using UnityEngine;
using Xunit;

namespace JALDALIX.Tests
{
    /// <summary>JOBS.md 19, spells: each spell's effect and pass condition, seen on the game and on the opponent's socket.</summary>
    [Collection("game")]
    public class SpellEffectTests
    {
        /// <summary>
        /// Lineup used by most tests; NgoCong and TamViHo are the two Demon heroes that
        /// HoaHuyetTran's power bonus counts.
        /// </summary>
        private static readonly string[] Mine = { "KhuongLangThan", "NgoCong", "TamViHo", "CuuDaTuong", "AnLacTru" };
        /// <summary>
        /// Opponent lineup; TienLinhMoc is the chain target, and BichGiangQuyLao dies in the
        /// TangMocThuong test.
        /// </summary>
        private static readonly string[] Theirs = { "BichGiangQuyLao", "TruongXuanLoc", "TienLinhMoc", "SongHaiNgu", "CuuDaTuong" };
        private readonly Game game;

        /// <summary>
        /// xUnit passes in the shared Game fixture for the "game" collection.
        /// </summary>
        public SpellEffectTests(Game game) => this.game = game;

        /// <summary>Round 1 (KhuongLangThan with Human 3) sets the quick SPELLS, then the next round's PreCombat.</summary>
        private Duel SetForNextRound(string[] spells, params string[] stacked)
        {
            // The stacked names must include every card that the steps below play or set: Human_3
            // in round one and, for callers, the spells and later numbers.
            var duel = new Duel(game, Mine, Theirs, stacked);
            duel.ToNumberPhase();
            Duel.Play("NumberCard_Player_Human_3");
            duel.BothPass();
            foreach (var spell in spells)
            {
                Duel.Play("SpellCard_Player_" + spell);
                // Each spell must reach the holder before the next one is played, so placements
                // don't overlap.
                Game.WaitUntil(() => Duel.Place("SpellCard_Player_" + spell) == "Spell_Card_Holder (Player)", spell + " set");
            }
            duel.ToNextRound();
            return duel;
        }

        /// <summary>The set quick SPELL chained onto the opponent's TienLinhMoc in the next round; both pass: the Effect phase.</summary>
        private Duel ChainedOnTienLinhMoc(string spell)
        {
            // Human_5 stays stacked for the next round, where CuuDaTuong fights TruongXuanLoc with
            // it.
            var duel = SetForNextRound(new[] { spell }, "Number_Human_3", spell, "Number_Human_5");
            duel.ChooseHeroes("CuuDaTuong", "TruongXuanLoc");
            Duel.Play("NumberCard_Player_Human_5");
            duel.BothPass();
            Duel.Skill("SpellCard_Player_" + spell);
            Game.Do("click Chain_Button");
            Game.Do("click HeroCard_Enemy_TienLinhMoc");
            // The opponent must see the chain naming the spell before both sides pass and the
            // chain resolves.
            Assert.Contains(spell, duel.Opponent.WaitFor(19));
            duel.BothPass();
            return duel;
        }

        [Fact]
        public void HoaHuyetTranRefusesANonDemonFighterThenTradesFiveHealthForPowerPerDemon()
        {
            // Demon_4 is kept for the second round, where NgoCong, a Demon, is the fighter.
            using var duel = SetForNextRound(new[] { "HoaHuyetTran" }, "Number_Human_3", "HoaHuyetTran", "Number_Human_5", "Number_Demon_4");
            duel.ChooseHeroes("CuuDaTuong", "TruongXuanLoc");
            Duel.Play("NumberCard_Player_Human_5");
            duel.BothPass();
            Game.Do("click SpellCard_Player_HoaHuyetTran");
            // CuuDaTuong is not a Demon, so the spell is refused and stays usable for the next
            // round.
            Assert.Equal("Your in-combat hero must have Demon trait", Duel.Notice);
            duel.ToNextRound();

            duel.ChooseHeroes("NgoCong", "TienLinhMoc");
            Duel.Play("NumberCard_Player_Demon_4");
            duel.BothPass();
            // Health is read just before the skill, so the check below measures only the cost.
            int health = Duel.Health();
            Duel.Skill("SpellCard_Player_HoaHuyetTran");
            Game.Do("click Confirm_Button");
            // Power starts at 4 from Demon_4; the bonus is 5 + 2 × 2 Demons = 9, so 4 + 9 = 13.
            Game.WaitUntil(() => CombatManager.Instance.playerPower.Power() == 13, "5 + 2 per Demon hero (NgoCong, TamViHo)");
            Game.WaitUntil(() => HealthManager.Instance.GetPlayersHealth() == health - 5, "five health paid");
            Assert.Contains("HoaHuyetTran", duel.Opponent.WaitFor(29));
            // The opponent receives the health change as -5, the same cost the local check sees.
            Assert.Contains("\"playersHealth\":-5", duel.Opponent.WaitFor(17));
            Assert.Contains("\"changedPlayerPowerValue\":9", duel.Opponent.WaitFor(18));
        }

        [Fact]
        public void HoanLucBinhRefusesTheFighterThenKillsAnotherAllyAndSwapsPowers()
        {
            using var duel = SetForNextRound(new[] { "HoanLucBinh" }, "Number_Human_3", "HoanLucBinh", "Number_Human_5");
            duel.ChooseHeroes("CuuDaTuong", "TruongXuanLoc");
            Duel.Play("NumberCard_Player_Human_5");
            // The opponent plays Dragon 2, so before the swap the powers are 5 here and 2 there.
            duel.OpponentPlaysNumber(Trait.Dragon, 2);
            duel.BothPass();
            Game.WaitUntil(() => CombatManager.Instance.opponentPower.Power() == 2, "the opponent's number");
            Duel.Skill("SpellCard_Player_HoanLucBinh");
            Game.Do("click HeroCard_Player_CuuDaTuong");
            // The hero in combat is refused; only an alive ally outside combat can be the target.
            Assert.Equal("Target must be alive allied hero that's not in combat", Duel.Notice);
            Game.Do("click HeroCard_Player_NgoCong");
            Game.Do("click Confirm_Button");
            Game.WaitUntil(() => Duel.Hero("NgoCong").isDead, "the ally's death");
            duel.Received(24, "\"name\":\"NgoCong\"");
            Game.WaitUntil(() => CombatManager.Instance.playerPower.Power() == 2 && CombatManager.Instance.opponentPower.Power() == 5, "the powers swapped");
            // After the swap the player's power goes from 5 to 2, and the opponent receives the
            // change as 2 − 5 = -3.
            Assert.Contains("\"changedPlayerPowerValue\":-3", duel.Opponent.WaitFor(18));
        }

        [Fact]
        public void TrieuLucTinhChainedOnATargetKillsItWhenTheChainResolves()
        {
            using var duel = ChainedOnTienLinhMoc("TrieuLucTinh");
            // The false argument looks up the opponent's hero, which dies only once the chain
            // resolves.
            Game.WaitUntil(() => Duel.Hero("TienLinhMoc", false).isDead, "the target's death at resolution");
            duel.Received(24, "\"name\":\"TienLinhMoc\"");
            duel.ThroughCombat();
        }

        [Fact]
        public void TheOpponentsChainedTrieuLucTinhResolvesHereWithoutATargetAndCombatFollows()
        {
            // The stacked TrieuLucTinh is disposed at the end of the test along with the duel.
            using var stacked = Duel.OpponentStacks("TrieuLucTinh");
            using var duel = new Duel(game, Mine, Theirs);
            duel.ToNumberPhase();
            duel.BothPass();
            // Plays the opponent's side by hand: a chained TrieuLucTinh whose message carries no
            // target.
            duel.Opponent.Send(19, "{\"cardType\":1,\"name\":\"TrieuLucTinh\",\"isPlayer\":true,\"trait\":[]}");
            // Both sides pass only after the effect is queued, so the pass resolves a chain of
            // exactly one entry.
            Game.WaitUntil(() => PlaySceneManager.Instance.chainManager.cardEffectsList.Count == 1, "the opponent's chain effect");
            duel.BothPass();
            duel.ThroughCombat();
            Menu.AssertNoErrors();
        }

        [Fact]
        public void PhaTuTranChainedOnATargetRunsToItsEndWhenTheChainResolves()
        {
            using var duel = ChainedOnTienLinhMoc("PhaTuTran");
            // PhaTuTran shows no state change here, so the log line is the evidence that its
            // effect ran.
            Game.WaitForLog("PhaTuTran perform effect", 15);
            duel.ThroughCombat();
            Menu.AssertNoErrors();
        }

        [Fact]
        public void PhanCongIsRefusedWhileAttackingAndAddsFiveWhenDefending()
        {
            using var duel = new Duel(game, Mine, Theirs, "Number_Human_3", "PhanCong");
            duel.ToNumberPhase();
            Duel.Play("NumberCard_Player_Human_3");
            duel.BothPass();
            Duel.Play("SpellCard_Player_PhanCong");
            // Human_3 makes this side the attacker, so PhanCong is refused.
            Assert.Equal("Must be in defense state", Duel.Notice);
            // The refused card stays in hand, which the next round depends on.
            Assert.Equal("Hand (Player)", Duel.Place("SpellCard_Player_PhanCong"));
            duel.ToNextRound();

            duel.ChooseHeroes("CuuDaTuong", "TruongXuanLoc");
            duel.BothPass(); // no number card: defending
            Duel.Play("SpellCard_Player_PhanCong");
            // With no number card played, power starts at 0, and PhanCong's 5 brings it to 5.
            Game.WaitUntil(() => CombatManager.Instance.playerPower.Power() == 5, "five power");
            Assert.Contains("\"changedPlayerPowerValue\":5", duel.Opponent.WaitFor(18));
        }

        [Fact]
        public void TangMocThuongKillsTheOpponentsFighterAndTranPhapTranDisablesTheOpponentsSpells()
        {
            using var duel = new Duel(game, Mine, Theirs, "Number_Human_3", "TangMocThuong", "TranPhapTran");
            duel.ToNumberPhase();
            Duel.Play("NumberCard_Player_Human_3");
            duel.BothPass();
            Duel.Play("SpellCard_Player_TangMocThuong");
            // No fighters were chosen, so the test waits for the opponent's hero BichGiangQuyLao
            // to die.
            Game.WaitUntil(() => Duel.Hero("BichGiangQuyLao", false).isDead, "the opponent's fighter dead");
            duel.Received(24, "\"name\":\"BichGiangQuyLao\"");
            // TurnBack hands the turn back here so a second spell can be played in the same round.
            duel.TurnBack();

            Duel.Play("SpellCard_Player_TranPhapTran");
            // The debuff must name the disabled spell cards and last two turns.
            var debuff = duel.Opponent.WaitFor(25, 15);
            Assert.Contains("\"conditionName\":\"Disables from using Spell Cards\"", debuff);
            Assert.Contains("\"turnRemaining\":2", debuff);
            duel.Received(24, "TranPhapTran");
        }

        [Fact]
        public void NguuGiacVuongCreatesACardThatProtectsThisRound()
        {
            // NguuGiacVuong takes KhuongLangThan's place in the lineup and plays Demon_3.
            using var duel = new Duel(game, new[] { "NguuGiacVuong", "NgoCong", "TamViHo", "CuuDaTuong", "AnLacTru" }, Theirs, "Number_Demon_3");
            duel.ToNumberPhase();
            Duel.Play("NumberCard_Player_Demon_3");
            duel.BothPass();
            CreateAndPlay(duel, "NguuGiacVuong", "NguuGiacVuongCreatedCard");
        }

        [Fact]
        public void SonDaNhanSubSkillWithThreeWoodHeroesCreatesACardThatProtectsThisRound()
        {
            // Both number cards are played before passing, so the skill is used with two numbers
            // on the board.
            using var duel = new Duel(game, new[] { "SonDaNhan", "TienLinhMoc", "TruongXuanLoc", "NhatGiacTrung", "NgoCong" }, Theirs, "Number_Human_1", "Number_Dragon_1");
            duel.ToNumberPhase();
            Duel.Play("NumberCard_Player_Human_1");
            Duel.Play("NumberCard_Player_Dragon_1");
            duel.BothPass();
            CreateAndPlay(duel, "SonDaNhan", "SonDaNhanCreatedCard");
        }

        /// <summary>
        /// Uses the hero's skill to create a card, checks it reaches the hand and the opponent,
        /// then gets the turn back, plays it, and checks the protection flag and that the card goes
        /// to the graveyard.
        /// </summary>
        private static void CreateAndPlay(Duel duel, string hero, string created)
        {
            Duel.Skill("HeroCard_Player_" + hero);
            Game.Do("click Confirm_Button");
            // The created card must be in hand before the opponent message is awaited and the turn
            // comes back.
            Game.WaitUntil(() => Duel.Place("SpellCard_Player_" + created) == "Hand (Player)", "the created card in hand");
            Assert.Contains($"\"name\":\"{created}\"", duel.Opponent.WaitFor(34, 15));
            duel.TurnBack();
            Duel.Play("SpellCard_Player_" + created);
            Game.WaitUntil(() => HealthManager.Instance.playerHealth.isProtected, "the protection");
            // The opponent receives the protection as the bare value true.
            Assert.Equal("true", duel.Opponent.WaitFor(33));
            duel.Received(24, created); // spent: to the graveyard
            // A created card goes to the graveyard when spent, just as a drawn spell does.
            Game.WaitUntil(() => Duel.Place("SpellCard_Player_" + created) == "Graveyard (Player)", "the created card spent");
        }
    }
}
