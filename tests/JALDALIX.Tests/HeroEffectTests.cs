/*
 * Plays each hero's skill in a two-player duel and checks its effect both in the game and in what
 * the opponent's socket receives. SpellPhase builds a Duel from my five heroes (the first one
 * fights), the opponent's heroes and the number cards, plays those numbers and has both sides
 * pass. Use then opens the skill popup, clicks the targets and confirms. Refusal cases click an
 * invalid target first and read Duel.Notice before they pick a valid one. Opponent messages are
 * matched by their op code, and state is read on the main thread inside Game.WaitUntil or
 * Game.OnMain.
 */
using System.Linq;
using Cards;
using UnityEngine;
using Xunit;

namespace JALDALIX.Tests
{
    /// <summary>JOBS.md 19, heroes: each hero's skill through the popup, seen on the game and on the opponent's socket.</summary>
    [Collection("game")]
    public class HeroEffectTests
    {
        /// <summary>
        /// The default opposing line-up; the skills treat BichGiangQuyLao, the first one, as the
        /// opponent's combat hero.
        /// </summary>
        private static readonly string[] Theirs = { "BichGiangQuyLao", "TruongXuanLoc", "TienLinhMoc", "SongHaiNgu", "CuuDaTuong" };
        private readonly Game game;

        /// <summary>
        /// xUnit passes in the one shared Game fixture of the "game" collection.
        /// </summary>
        public HeroEffectTests(Game game) => this.game = game;

        private Duel SpellPhase(string[] mine, params string[] numbers) => SpellPhase(mine, Theirs, numbers);

        /// <summary>A duel in its SpellCard phase: MINE[0] fights with the NUMBERS played, the game's turn.</summary>
        private Duel SpellPhase(string[] mine, string[] theirs, params string[] numbers)
        {
            // Substring(7) drops the seven characters of "Number_", so "Number_Fairy_3" plays the
            // card named "NumberCard_Player_Fairy_3".
            var duel = new Duel(game, mine, theirs, numbers);
            duel.ToNumberPhase();
            foreach (var number in numbers) Duel.Play("NumberCard_Player_" + number.Substring(7));
            // Both sides passing ends the number phase, so the returned duel is already in its
            // SpellCard phase.
            duel.BothPass();
            return duel;
        }

        /// <summary>
        /// Clicks the targets in the given order; with no targets it only confirms, for skills that
        /// need no choice.
        /// </summary>
        private static void Use(string hero, params string[] targets)
        {
            Duel.Skill("HeroCard_Player_" + hero);
            foreach (var target in targets) Game.Do("click " + target);
            Game.Do("click Confirm_Button");
        }

        /// <summary>
        /// The false argument selects the opponent's copy of the hero.
        /// </summary>
        private static HeroCard Enemy(string name) => Duel.Hero(name, false);

        [Fact]
        public void AnLacTruStunsTheOpponentsCombatHero()
        {
            using var duel = SpellPhase(new[] { "AnLacTru", "CuuDaTuong", "NgoCong", "TamViHo", "KhuongLangThan" }, "Number_Human_3");
            Use("AnLacTru");
            // Exactly one debuff on the opponent's combat hero marks the stun; the op 27 message
            // must name that card and the condition.
            Game.WaitUntil(() => Enemy("BichGiangQuyLao").cardData.cardDebuffList.Count == 1, "the stun");
            var sent = duel.Opponent.WaitFor(27);
            Assert.Contains("\"cardName\":\"HeroCard_Enemy_BichGiangQuyLao\"", sent);
            Assert.Contains("\"conditionName\":\"stunned\"", sent);
        }

        [Fact]
        public void BichGiangQuyLaoSkillRunsToItsEnd()
        {
            using var duel = SpellPhase(new[] { "BichGiangQuyLao", "CuuDaTuong", "NgoCong", "TamViHo", "KhuongLangThan" }, "Number_Dragon_3");
            Use("BichGiangQuyLao");
            // The popup's CanvasGroup stops being interactable once the skill has run to its end;
            // the closure runs on the main thread, so GameObject.Find is used directly.
            Game.WaitUntil(() => !GameObject.Find("Skill_Popup_Canvas").GetComponent<CanvasGroup>().interactable, "the popup closed");
            Menu.AssertNoErrors();
        }

        [Fact]
        public void CamLacTienNguRefusesACombatHeroAndCopiesANonCombatHerosSkill()
        {
            using var duel = SpellPhase(new[] { "CamLacTienNgu", "CuuDaTuong", "NgoCong", "TamViHo", "KhuongLangThan" }, "Number_Fairy_3");
            Duel.Skill("HeroCard_Player_CamLacTienNgu");
            Game.Do("click HeroCard_Enemy_BichGiangQuyLao");
            // The first click on a combat hero is refused, and the popup stays open for the second
            // choice.
            Assert.Equal("Target must be a non-combat hero", Duel.Notice);
            Game.Do("click HeroCard_Enemy_TienLinhMoc"); // the opponent's healer: its main skill for the game
            Game.Do("click Confirm_Button");
            // The copied skill shows the same result as TienLinhMoc's own: player health 40 and an
            // op 17 message with playersHealth 10.
            Game.WaitUntil(() => HealthManager.Instance.GetPlayersHealth() == 40, "the copied heal");
            Assert.Contains("\"playersHealth\":10", duel.Opponent.WaitFor(17));
        }

        [Fact]
        public void ChauPhongMaSubSkillBurnsOpponentHandCardsPerFireHero()
        {
            using var duel = SpellPhase(new[] { "ChauPhongMa", "TamViHo", "NgoCong", "CuuDaTuong", "KhuongLangThan" }, "Number_Demon_1", "Number_Dragon_1");
            // Cards burnt equal the fire heroes counted on both sides, so the opponent's six cards
            // drop to 4, with one op 24 message per burnt card.
            Use("ChauPhongMa"); // two fire heroes (ChauPhongMa, TamViHo): two cards burnt
            Game.WaitUntil(() => Duel.HandCount(false) == 4, "two burnt cards");
            duel.Received(24, "NumberCard");
            duel.Received(24, "NumberCard");
        }

        [Fact]
        public void ChauPhongMaSubSkillBurnsNoMoreThanTheOpponentHoldsAndPassesTheTurn()
        {
            // Both line-ups are full of fire heroes, so the burn count is larger than the
            // opponent's hand.
            using var duel = SpellPhase(new[] { "ChauPhongMa", "TamViHo", "DuongThienDieu", "HoaLongKhuyen", "NgoCong" },
                new[] { "ChauPhongMa", "TamViHo", "DuongThienDieu", "NgoCong", "CuuDaTuong" }, "Number_Demon_1", "Number_Dragon_1");
            Use("ChauPhongMa"); // seven fire heroes, six cards in the opponent's hand
            // The skill ends the turn; TurnBack waits for it to come back before the empty hand is
            // checked.
            duel.TurnBack();
            // The hand stops at 0 instead of going negative, and no error is logged.
            Assert.Equal(0, Game.OnMain(() => Duel.HandCount(false)));
            Menu.AssertNoErrors();
        }

        [Fact]
        public void DuongThienDieuStoresOnePowerAndUnleashesItInCombat()
        {
            using var duel = SpellPhase(new[] { "DuongThienDieu", "CuuDaTuong", "NgoCong", "TamViHo", "KhuongLangThan" }, "Number_Fairy_3");
            Use("DuongThienDieu");
            duel.TurnBack();
            duel.ToNextRound();
            // Op 38 carries the one stored power, and op 18 carries the same 1 added in the next
            // round's combat.
            Assert.Contains("\"value\":1", duel.Opponent.WaitFor(38));
            Assert.Contains("\"changedPlayerPowerValue\":1", duel.Opponent.WaitFor(18));
            // Four points of combat damage, the card's 3 plus the 1 stored, leave the opponent at
            // 26.
            Assert.Equal(26, Duel.Health(false)); // 3 + 1 against 0
        }

        [Fact]
        public void FireMultiplierOfDuongThienDieusSubSkillDoublesHoaLongKhuyensHuntOnAValidTarget()
        {
            // Built by hand instead of with SpellPhase because each round needs its own cards:
            // Fairy_1 and Dragon_1 now, Dragon_4 held for the next round.
            using var duel = new Duel(game, new[] { "DuongThienDieu", "HoaLongKhuyen", "NgoCong", "TamViHo", "KhuongLangThan" }, Theirs,
                "Number_Fairy_1", "Number_Dragon_1", "Number_Dragon_4");
            duel.ToNumberPhase();
            Duel.Play("NumberCard_Player_Fairy_1");
            Duel.Play("NumberCard_Player_Dragon_1");
            duel.BothPass();
            Use("DuongThienDieu");
            // The cast reaches the hero's own field; the sub-skill sets the fire multiplier to 2.
            Game.WaitUntil(() => ((DuongThienDieu)Duel.Hero("DuongThienDieu")).fireHeroPowerMultiplier == 2, "the multiplier");
            duel.TurnBack();
            duel.ToNextRound();

            // The heroes for the next round are chosen before its number card is played.
            duel.ChooseHeroes("HoaLongKhuyen", "TienLinhMoc");
            Duel.Play("NumberCard_Player_Dragon_4");
            duel.BothPass();
            Duel.Skill("HeroCard_Player_HoaLongKhuyen");
            Game.Do("click HeroCard_Player_NgoCong");
            // The hunt refuses an allied hero and keeps the popup open.
            Assert.Equal("Target must be enemy hero card", Duel.Notice);
            Game.Do("click HeroCard_Enemy_TruongXuanLoc");
            Game.Do("click Confirm_Button");
            // With the multiplier at 2, the target gets two hunt marks, and the opponent receives
            // one op 32 message for each.
            Game.WaitUntil(() => Enemy("TruongXuanLoc").huntMarkCount == 2, "two hunt marks");
            Assert.Contains("TruongXuanLoc", duel.Opponent.WaitFor(32));
            Assert.Contains("TruongXuanLoc", duel.Opponent.WaitFor(32));
        }

        [Fact]
        public void KhuongLangThanSubSkillAddsAVirtualLife()
        {
            using var duel = SpellPhase(new[] { "KhuongLangThan", "CuuDaTuong", "NgoCong", "TamViHo", "AnLacTru" }, "Number_Human_1", "Number_Dragon_1");
            Use("KhuongLangThan");
            // The hero's virtualHealth goes from none to 1, and op 38 carries that value together
            // with the hero's card name.
            Game.WaitUntil(() => ((KhuongLangThan)Duel.Hero("KhuongLangThan")).virtualHealth == 1, "the virtual life");
            var sent = duel.Opponent.WaitFor(38);
            Assert.Contains("HeroCard_Enemy_KhuongLangThan", sent);
            Assert.Contains("\"value\":1", sent);
        }

        [Fact]
        public void NgoCongRefusesItselfThenWoundsADemonAllyForEightPower()
        {
            using var duel = SpellPhase(new[] { "NgoCong", "CuuDaTuong", "TamViHo", "AnLacTru", "KhuongLangThan" }, "Number_Demon_3");
            Duel.Skill("HeroCard_Player_NgoCong");
            Game.Do("click HeroCard_Player_NgoCong");
            // The hero cannot target itself, only another allied hero.
            Assert.Equal("Target must be other allied hero", Duel.Notice);
            Game.Do("click HeroCard_Player_TamViHo");
            Game.Do("click Confirm_Button");
            // Power 11 is the 3 of Demon_3 plus the 8 gained by wounding the ally; TamViHo's
            // health is then 2.
            Game.WaitUntil(() => CombatManager.Instance.playerPower.Power() == 11, "eight more power");
            Assert.Equal(2, Game.OnMain(() => Duel.Hero("TamViHo").cardData.health));
            Assert.Contains("TamViHo", duel.Opponent.WaitFor(31));
            // Op 31 names the wounded ally, and op 18 carries the power change of 8.
            Assert.Contains("\"changedPlayerPowerValue\":8", duel.Opponent.WaitFor(18));
        }

        [Fact]
        public void NhatGiacTrungRefusesALivingHeroAndCopiesADeadOne()
        {
            // Built by hand so that, during the number phase, the opponent can send op 24 killing
            // its own TruongXuanLoc, giving the skill a dead hero to copy.
            using var duel = new Duel(game, new[] { "NhatGiacTrung", "CuuDaTuong", "TamViHo", "AnLacTru", "KhuongLangThan" }, Theirs, "Number_Demon_3");
            duel.ToNumberPhase();
            duel.Opponent.Send(24, "{\"cardType\":2,\"trait\":[3],\"name\":\"TruongXuanLoc\",\"isPlayer\":true}");
            Game.WaitUntil(() => Enemy("TruongXuanLoc").isDead, "the opponent's hero dead");
            Duel.Play("NumberCard_Player_Demon_3");
            duel.BothPass();
            Duel.Skill("HeroCard_Player_NhatGiacTrung");
            Game.Do("click HeroCard_Player_TamViHo");
            // A living ally is refused; only a dead hero can be copied.
            Assert.Equal("Target must be dead hero", Duel.Notice);
            Game.Do("click HeroCard_Enemy_TruongXuanLoc");
            Game.Do("click Confirm_Button");
            // Copying TruongXuanLoc gives its regeneration to this player, and the opponent
            // receives op 30.
            Game.WaitUntil(() => HealthManager.Instance.playerHealth.isRegenerating, "the copied regeneration");
            duel.Opponent.WaitFor(30);
        }

        [Fact]
        public void SonDaNhanRefusesAnEnemyAndSummonsAnAlly()
        {
            using var duel = SpellPhase(new[] { "SonDaNhan", "TienLinhMoc", "NgoCong", "TamViHo", "KhuongLangThan" }, "Number_Human_3");
            // Inside one main-thread call, the hero list is cut down to SonDaNhan alone, its
            // PassCondition is read, and the list is restored from the ToList copy, so no frame
            // runs with the cut list.
            Assert.False(Game.OnMain(() => // a player owning this hero alone (a joiner may bring one) has none to summon
            {
                var heroes = GameManager.Instance.playerCardManager.heroCards;
                var all = heroes.ToList();
                heroes.RemoveAll(hero => hero != Duel.Hero("SonDaNhan"));
                bool pass = Duel.Hero("SonDaNhan").PassCondition();
                heroes.Clear();
                heroes.AddRange(all);
                return pass;
            }));
            Duel.Skill("HeroCard_Player_SonDaNhan");
            Game.Do("click HeroCard_Enemy_TienLinhMoc");
            // Enemy heroes are refused; only another living allied hero can be summoned.
            Assert.Equal("You can only summon another alive allied hero", Duel.Notice);
            Game.Do("click HeroCard_Player_TienLinhMoc");
            Game.Do("click Confirm_Button");
            Assert.Contains("\"cardName\":\"HeroCard_Enemy_TienLinhMoc\"", duel.Opponent.WaitFor(35, 15));
            // The summoned ally becomes the additional selected combat hero, and the game switches
            // to its special case.
            Assert.Equal("TienLinhMoc", Game.OnMain(() => CombatManager.Instance.additionalPlayerSelectedHeroCard.cardData.name));
            Assert.True(Game.OnMain(() => GameManager.Instance.isSpecialCase));
        }

        [Fact]
        public void SongHaiNguRefusesTheCombatHeroAndKillsANonCombatEnemy()
        {
            using var duel = SpellPhase(new[] { "SongHaiNgu", "CuuDaTuong", "NgoCong", "TamViHo", "KhuongLangThan" }, "Number_Dragon_3");
            Duel.Skill("HeroCard_Player_SongHaiNgu");
            Game.Do("click HeroCard_Enemy_BichGiangQuyLao");
            // The opponent's combat hero is refused; only its non-combat heroes can be killed.
            Assert.Equal("Target must be opponent non-combat hero", Duel.Notice);
            Game.Do("click HeroCard_Enemy_CuuDaTuong");
            Game.Do("click Confirm_Button");
            Game.WaitUntil(() => Enemy("CuuDaTuong").isDead, "the enemy's death");
            // The kill is sent as op 24 with the dead hero's name.
            duel.Received(24, "\"name\":\"CuuDaTuong\"");
        }

        [Fact]
        public void TamViHoBleedsTheOpponentAtTheNextRound()
        {
            using var duel = SpellPhase(new[] { "TamViHo", "CuuDaTuong", "NgoCong", "AnLacTru", "KhuongLangThan" }, "Number_Demon_3");
            // The opponent's Dragon 3 equals my Demon 3, so combat deals no damage and only the
            // bleed remains.
            duel.OpponentPlaysNumber(Trait.Dragon, 3); // a draw: no combat damage
            Use("TamViHo");
            duel.TurnBack();
            duel.ToNextRound();
            // The bleed reaches the opponent as op 28 with the value -1, leaving its health at 29.
            Assert.Equal("-1", duel.Opponent.WaitFor(28));
            Assert.Equal(29, Duel.Health(false));
        }

        [Fact]
        public void TayNamThanHauAddsThreeToAFairyInCombat()
        {
            using var duel = SpellPhase(new[] { "TayNamThanHau", "CuuDaTuong", "NgoCong", "TamViHo", "KhuongLangThan" }, "Number_Fairy_3");
            Use("TayNamThanHau");
            duel.TurnBack();
            duel.ToNextRound();
            // Op 38 carries 4, and op 18 carries the +3 for the fairy in combat; six points of
            // combat damage, 3 + 3, leave the opponent at 24.
            Assert.Contains("\"value\":4", duel.Opponent.WaitFor(38));
            Assert.Contains("\"changedPlayerPowerValue\":3", duel.Opponent.WaitFor(18));
            Assert.Equal(24, Duel.Health(false)); // 3 + 3 against 0
        }

        [Fact]
        public void ThaiLongNuongRefusesAHeroAndDestroysTwoOpponentSpells()
        {
            // With using declarations, disposal runs in reverse order, so the duel is disposed
            // before the stacked spells.
            using var stacked = Duel.OpponentStacks("GuongPhanChieu", "TangMocThuong");
            using var duel = SpellPhase(new[] { "ThaiLongNuong", "CuuDaTuong", "NgoCong", "TamViHo", "KhuongLangThan" }, "Number_Dragon_3");
            Duel.Skill("HeroCard_Player_ThaiLongNuong");
            Game.Do("click HeroCard_Enemy_BichGiangQuyLao");
            // A hero is refused; only the opponent's spell cards can be targeted.
            Assert.Equal("Target must be opponent spell card", Duel.Notice);
            Game.Do("click SpellCard_Enemy_GuongPhanChieu");
            Game.Do("click SpellCard_Enemy_GuongPhanChieu"); // the same spell again: still one target
            Game.Do("click SpellCard_Enemy_TangMocThuong");
            Game.Do("click Confirm_Button");
            // Both spell cards must be marked dead; the first selected target is destroyed first.
            Game.WaitUntil(() => GameObject.Find("SpellCard_Enemy_GuongPhanChieu").GetComponent<Card>().isDead
                                 && GameObject.Find("SpellCard_Enemy_TangMocThuong").GetComponent<Card>().isDead, "both spells destroyed");
            // The two op 24 messages come in selection order: GuongPhanChieu, then TangMocThuong.
            duel.Received(24, "\"name\":\"GuongPhanChieu\"");
            Assert.Contains("\"name\":\"TangMocThuong\"", duel.Opponent.WaitFor(24)); // next: the other spell, not the first again
            Game.WaitUntil(() => ((ThaiLongNuong)Duel.Hero("ThaiLongNuong")).target.Count == 0, "the spent targets let go, not killed again at the next use");
        }

        [Fact]
        public void ThietDuongLangAttackingUnleashesItsStoredPowerAtCombat()
        {
            using var duel = SpellPhase(new[] { "ThietDuongLang", "CuuDaTuong", "NgoCong", "TamViHo", "KhuongLangThan" }, "Number_Human_3");
            Use("ThietDuongLang");
            // Using the skill only arms the trigger; the power is released at the next combat.
            Game.WaitUntil(() => ((ThietDuongLang)Duel.Hero("ThietDuongLang")).isTriggered, "the trigger");
            duel.TurnBack();
            duel.ToNextRound(); // attacking (a number card played): nothing stored, 0 unleashed, the trigger spent
            // Op 18 carries 0 because nothing was stored, and the trigger flag is cleared
            // afterwards.
            Assert.Contains("\"changedPlayerPowerValue\":0", duel.Opponent.WaitFor(18));
            Assert.False(Game.OnMain(() => ((ThietDuongLang)Duel.Hero("ThietDuongLang")).isTriggered));
        }

        [Fact]
        public void TienLinhMocHealsTenAndTurnsToDefense()
        {
            using var duel = SpellPhase(new[] { "TienLinhMoc", "CuuDaTuong", "NgoCong", "TamViHo", "KhuongLangThan" }, "Number_Fairy_3");
            // Op 26 reports the attack flag: true after the number card is played, false once the
            // heal turns the hero to defense.
            Assert.Equal("true", duel.Opponent.WaitFor(26)); // attacking with its number card
            Use("TienLinhMoc");
            // The heal brings player health to 40, and the opponent receives op 17 with
            // playersHealth 10.
            Game.WaitUntil(() => HealthManager.Instance.GetPlayersHealth() == 40, "the heal");
            Assert.Equal("false", duel.Opponent.WaitFor(26));
            Assert.Contains("\"playersHealth\":10", duel.Opponent.WaitFor(17));
        }

        [Fact]
        public void TruongXuanLocStartsRegeneration()
        {
            using var duel = SpellPhase(new[] { "TruongXuanLoc", "CuuDaTuong", "NgoCong", "TamViHo", "KhuongLangThan" }, "Number_Fairy_3");
            Use("TruongXuanLoc");
            // The regeneration flag is read on the main thread; the opponent then receives op 30.
            Game.WaitUntil(() => HealthManager.Instance.playerHealth.isRegenerating, "the regeneration");
            duel.Opponent.WaitFor(30);
        }
    }
}
