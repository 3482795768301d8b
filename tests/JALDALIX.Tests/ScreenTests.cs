/*
 * Tests of screen behaviour in the running game: card detail on long press, hand spreading and
 * dragging, camera moves and shakes, status texts, editor buttons and layout helpers. Each test
 * builds a Duel with fixed hero lists and named cards, steers the game through Game.Do commands
 * and the opponent's op codes, and reads scene objects by name on the game's main thread. Short
 * private helpers wrap Game.OnMain, Game.WaitUntil and GameObject.Find so conditions stay one
 * line. Several tests end with Menu.AssertNoErrors to fail on any logged exception or error.
 */
using System;
using System.IO;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;

namespace JALDALIX.Tests
{
    /// <summary>JOBS.md 20-24, 26: card detail, hand, camera, status displays, editor tools, layout helpers.</summary>
    [Collection("game")]
    public class ScreenTests
    {
        private static readonly string[] Mine = { "CuuDaTuong", "KhuongLangThan", "NgoCong", "TamViHo", "AnLacTru" };
        private static readonly string[] Theirs = { "SonDaNhan", "SongHaiNgu", "TienLinhMoc", "DuongThienDieu", "ChauPhongMa" };
        private readonly Game game;

        public ScreenTests(Game game) => this.game = game;
        /// <summary>
        /// The shape of the opponent's op 36 message; the property is lower-case "list" because
        /// System.Text.Json matches names case-sensitively by default.
        /// </summary>
        public class Deck { public string[] list { get; set; } }

        /// <summary>
        /// On runs a read on the game's main thread; the Action overload wraps an action as a read
        /// returning 0.
        /// </summary>
        private static T On<T>(Func<T> read) => Game.OnMain(read);
        /// <summary>
        /// W waits for a condition, 20 seconds unless told otherwise.
        /// </summary>
        private static void W(Func<bool> condition, string what, double seconds = 20) => Game.WaitUntil(condition, what, seconds);
        private static string Do(string command) => Game.Do(command);
        private static void On(Action act) => Game.OnMain(() => { act(); return 0; });
        private static GameObject Go(string name) => GameObject.Find(name);
        /// <summary>
        /// Rect and Cam do no thread switch themselves; they are only called inside On or W
        /// callbacks.
        /// </summary>
        private static RectTransform Rect(string name) => (RectTransform)Go(name).transform;
        /// <summary>
        /// Alpha and Ray throw if the named object or its component is missing.
        /// </summary>
        private static float Alpha(string name) => On(() => Go(name).GetComponent<CanvasGroup>().alpha);
        private static bool Ray(string name) => On(() => Go(name).GetComponent<Image>().raycastTarget);
        private static Transform Cam => Camera.main.transform;
        /// <summary>
        /// Two points within 0.01 units count as equal, so float drift does not fail a check.
        /// </summary>
        private static bool Near(Vector3 a, Vector3 b) => (a - b).magnitude < 0.01f;
        /// <summary>
        /// The folder the WriteToJson editor button writes its hero files into.
        /// </summary>
        private static string Json(string file) => Path.Combine(Application.streamingAssetsPath, file);

        [Fact]
        public void LongPressOnAHandCardAHeroAndAChainEffectShowsCardDetailAShortPressDoesNot()
        {
            using var duel = new Duel(game, Mine, Theirs, "Number_Human_3", "PhanCong");
            duel.ToNumberPhase();
            // A press of 0.1 s is short and opens nothing; 0.7 s is long enough to open the card
            // detail.
            Do("press SpellCard_Player_PhanCong 0.1");
            Assert.Equal(0f, Alpha("Card_Detail"));
            Do("press SpellCard_Player_PhanCong 0.7");
            Assert.Equal((1f, "Phan Cong", "Only while defending: gain 5 attack power."),
                (Alpha("Card_Detail"), Menu.Text("Card_Detail_Name"), Menu.Text("Card_Detail_Description")));
            // A spell card shows neither skill section; a hero shows the main skill only, (1, 0)
            // below.
            Assert.Equal((0f, 0f), (Alpha("Card_Detail_Main_Skill"), Alpha("Card_Detail_Sub_Skill")));
            Do("press HeroCard_Player_CuuDaTuong 0.7");
            Assert.Equal("Cuu Da Tuong", Menu.Text("Card_Detail_Name"));
            // The cast to Color32 compares exact bytes rather than float channels.
            Assert.Equal(new Color32(58, 58, 58, 255), On(() => (Color32)Go("Card_Detail_Element").GetComponent<Image>().color)); // Rock
            Assert.StartsWith("Main skill: Gain attack power", Menu.Text("Card_Detail_Main_Skill_Text"));
            Assert.Equal((1f, 0f), (Alpha("Card_Detail_Main_Skill"), Alpha("Card_Detail_Sub_Skill")));
            Do("click Card_Detail_Close_Button");

            Duel.Play("NumberCard_Player_Human_3");
            duel.BothPass();
            Do("click HeroCard_Player_CuuDaTuong");
            Do("click Chain_Button");
            // The chain effect object exists only after the skill was chained, so the test waits
            // for it.
            W(() => Go("Effect_# 1") != null, "effect");
            Do("press Effect_# 1 0.7");
            Assert.Equal((1f, "Cuu Da Tuong"), (Alpha("Card_Detail"), Menu.Text("Card_Detail_Name")));
            Menu.AssertNoErrors();
        }

        [Fact]
        public void HandSpreadsAndShrinksAndTheSectionsTakeRaycastsOnlyWhenTheyShould()
        {
            using var duel = new Duel(game, Mine, Theirs, "Number_Human_3");
            duel.FirstDraw();
            // at(true) holds when the spread button takes no raycasts, the hand sits at (0, -50)
            // and is 120 wide per child (5 children: 600); at(false) holds when the button takes
            // raycasts and the hand sits at (0, -212), 600 by 270.
            Func<bool, bool> at = isSpread => Rect("Hand (Player)") is var hand && Go("Hand_Spread_Button (Player)").GetComponent<Image>().raycastTarget != isSpread
                && hand.anchoredPosition == (isSpread ? new Vector2(0, -50) : new Vector2(0, -212))
                && hand.sizeDelta == (isSpread ? new Vector2(120 * hand.childCount, 270) : new Vector2(600, 270));
            // Before any spread neither section takes raycasts.
            Assert.Equal((false, false), (Ray("Hand_Reset_Section"), Ray("Card_Deal_Section")));
            Do("click Hand_Spread_Button (Player)");
            W(() => at(true), "spread");
            Assert.True(Ray("Hand_Reset_Section"));
            Do("click Hand_Reset_Section");
            W(() => at(false), "shrunk");
            Assert.False(Ray("Hand_Reset_Section"));

            Do("click Hand_Spread_Button (Player)");
            W(() => at(true), "spread");
            // the deal section is hit only if it takes raycasts while the card is dragged; the drag shrinks the hand
            Assert.Contains("dropped on Card_Deal_Section", Do("drag NumberCard_Player_Human_3 Card_Deal_Section"));
            // Right after the drop both sections are off again.
            Assert.Equal((false, false), (Ray("Hand_Reset_Section"), Ray("Card_Deal_Section")));
            W(() => at(false), "shrunk");

            // while a card is dragged the rest of the hand takes no raycasts; let go on nothing, its end is sent once
            var slots = On(() => Go("Hand (Player)").transform.Cast<Transform>().Where(c => c.CompareTag("Slot")).Select(c => c.GetChild(0).GetComponent<Slot>()).ToArray());
            // The second card's raycast flag shows whether the rest of the hand is blocked while
            // the first is dragged.
            Func<bool> otherRay = () => On(() => slots[1].GetComponent<Image>().raycastTarget);
            int ends = 0;
            // The listener counts end events; OnBeginDrag is called directly, without the event
            // system.
            On(() => { slots[0].OnEndDragEvent.AddListener(_ => ends++); slots[0].OnBeginDrag(new UnityEngine.EventSystems.PointerEventData()); });
            Assert.False(otherRay());
            On(() => slots[0].OnEndDrag(new UnityEngine.EventSystems.PointerEventData()));
            // One end event, and the other card takes raycasts again.
            Assert.Equal((1, true), (ends, otherRay()));

            // the card visuals follow their slots however far they go, as in pixel coordinates
            On(() => Rect("Hand (Player)").anchoredPosition += new Vector2(400, 0));
            W(() => slots.All(slot => Math.Abs(slot.cardVisual.transform.position.x - slot.transform.position.x) < 1), "the visuals at their slots");
            // a visual held one unit off its slot leans, smoothed, to rotationAmount (20) degrees
            var visual = On(() => slots[0].cardVisual);
            On(() => { visual.ChangeFollowSpeed(0); visual.transform.position = slots[0].transform.position + Vector3.right; });
            // eulerAngles.z is read in 0..360, so 20 is a lean of 20 degrees one way.
            W(() => Math.Abs(visual.transform.eulerAngles.z - 20) < 0.5f, "the lean of 20 degrees");
        }

        [Fact]
        public void CameraMovesOnDiceAndTurnsAndShakesByTheButtonAndInCombat()
        {
            using var duel = new Duel(game, Mine, Theirs);
            // The camera's local positions when facing the player and when facing the opponent.
            Vector3 player = new Vector3(0, -2.2f, 0), opponent = new Vector3(0, -1.9f, 0);
            // A shake tweens the camera and the board together.
            Func<bool> shaking = () => DOTween.IsTweening(Cam) && DOTween.IsTweening(Go("Board").transform);
            // A local x angle of 350 is a tilt of -10 degrees.
            W(() => Near(Cam.localPosition, player) && Cam.localEulerAngles.x == 350, "start");
            Do("button PlaySceneManager ShakeScreen");
            Assert.True(On(shaking));
            W(() => !DOTween.IsTweening(Cam) && !DOTween.IsTweening(Go("Board").transform), "shake end");
            // After the shake both are back at rest: the camera at the player's view, the board at
            // zero.
            Assert.True(On(() => Near(Cam.localPosition, player) && Go("Board").transform.localPosition == Vector3.zero));

            duel.FirstDraw();
            Do("button NakamaServer ServerRPC_FlipCoin"); // the opponent rolls 6 until it wins
            // At most 8 rolls: each waits up to 8 s for a roll request (op 14) and answers 6; when
            // none comes the loop moves on without answering.
            for (int roll = 0; roll < 8 && Duel.Notice != "Opponent act first"; roll++)
            {
                if (!duel.Opponent.TryWaitFor(14, 8, out _)) continue;
                duel.Opponent.Send(14, "6");
                // Either the opponent won, or a new op 14 arrived, meaning the game rolls again.
                W(() => Duel.Notice == "Opponent act first" || duel.Opponent.Pending(14), "the dice", 8);
            }
            W(() => Near(Cam.localPosition, opponent), "dice");
            // Op 23 names the opponent's hero, op 21 says it passed and op 12 gives the turn to
            // the player, which brings the camera back.
            duel.Opponent.Send(23, $"{{\"name\":\"{Theirs[0]}\",\"cardType\":2}}");
            duel.Opponent.Send(21, "true");
            duel.Opponent.Send(12, "{\"isMyTurn\":true}");
            W(() => TurnManager.Instance.IsMyTurn() && Near(Cam.localPosition, player), "turn back");
            Do("click HeroCard_Player_" + Mine[0]);
            // Passing the turn turns the camera to the opponent again.
            Do("click Switch_Turn_Button");
            W(() => Near(Cam.localPosition, opponent), "turn passed");

            W(() => Duel.Phase == global::Phase.NumberCard, "NumberCard");
            for (int i = 0; i < 3; i++) duel.Opponent.Send(20, ""); // the opponent moves the phases on to combat
            W(() => Duel.Phase == global::Phase.CombatCalculation, "combat");
            // Combat starts a camera tween, waited for up to 10 s.
            W(() => DOTween.IsTweening(Cam), "combat shake", 10);
        }

        [Fact]
        public void StatusDisplaysShowPhaseTurnPassesNamePowerHealthNotificationsAndTurnState()
        {
            using var duel = new Duel(game, Mine, Theirs, "Number_Human_3");
            // The shown name is the first entry of the server's player list.
            Assert.Equal(On(() => NakamaServer.Instance.playerList.players[0].playerName), Menu.Text("Player_Info_Name"));
            // The combat canvas starts hidden and lets clicks through.
            Assert.Equal((0f, false), On(() => Go("Combat_Canvas").GetComponent<CanvasGroup>() is var g ? (g.alpha, g.blocksRaycasts) : default));
            // The turn indicator's red channel: above 150 while the opponent acts first, below 60
            // once the player has the turn.
            Func<byte> red = () => ((Color32)Go("Turn_Indicator").GetComponent<Image>().color).r;
            Func<string> text = () => Menu.Text("Phase_Text");
            duel.FirstDraw();
            W(() => Duel.Notice == "PreCombat phase" && red() > 150, "red");
            // The phase text puts a space before each line break.
            Assert.StartsWith("Phase: PreCombat \nTurn: Opponent turn", text());
            duel.DiceGameFirst();
            W(() => red() < 60, "black");

            duel.ChooseHeroes(Mine[0], Theirs[0]);
            Duel.Play("NumberCard_Player_Human_3");
            duel.OpponentPlaysNumber(Cards.Trait.Dragon, 5);
            W(() => Menu.Text("Player_Power") == "3" && Menu.Text("Opponent_Power") == "5", "powers");
            Do("click Switch_Turn_Button");
            W(() => text().EndsWith("Player's turn: Passed \nOpponent's turn: Not passed"), "passed");
            // Taking the op 12 sent by the pass keeps it from answering a later wait.
            duel.Opponent.WaitFor(12);
            duel.Opponent.Send(21, "true");
            W(() => text().EndsWith("Opponent's turn: Passed"), "both passed");
            duel.Opponent.Send(20, "");
            duel.Opponent.Send(12, "{\"isMyTurn\":true}");
            W(() => text() == "Phase: SpellCard \nTurn: My turn \nPlayer's turn: Not passed \nOpponent's turn: Not passed", "SpellCard");

            duel.Opponent.Send(17, "{\"playersHealth\":-3,\"opponentsHealth\":0}"); // the opponent's own health -3
            W(() => Menu.Text("Opponent_Health_Changed_Text") == "-3", "-3");
            // The change text clears and the health shows 30 - 3 = 27.
            W(() => Menu.Text("Opponent_Health_Changed_Text") == "" && Menu.Text("Opponent_Health_Text") == "27", "reset");
            duel.Opponent.Send(11, "{\"description\":\"Your move\"}");
            W(() => Duel.Notice == "Your move", "notice");

            Do("button Turn_State_Manager SwitchTurn");
            // SwitchTurn moves the slot under Opponent_Turn_State, centred, with its icon at full
            // scale.
            W(() => Rect("Turn_State_Slot").parent.name == "Opponent_Turn_State" && Rect("Turn_State_Slot").anchoredPosition == Vector2.zero
                                 && Go("Turn_State_Icon").transform.localScale == Vector3.one, "turn state");
            Do("button Turn_State_Manager Reset");
            // Reset takes effect at once, so no wait is needed.
            Assert.Equal("Player_Turn_State", On(() => Rect("Turn_State_Slot").parent.name));
            duel.BothPass(); // an empty chain, then combat: the combat canvas fades in 1.5 s on and out 2.25 s later
            W(() => Duel.Phase == global::Phase.CombatCalculation && Alpha("Combat_Canvas") == 1, "the combat canvas shown");
            W(() => Alpha("Combat_Canvas") == 0, "the combat canvas hidden");
            Menu.AssertNoErrors();
        }

        [Fact]
        public void EditorButtonsWriteTheHeroDataKillAndFlipCardsAndShowTheTestNotification()
        {
            using var duel = new Duel(game, Mine, Theirs, "Number_Human_3", "Number_Demon_2");
            // The files are deleted first, so what is read below comes from this run's button.
            foreach (var file in new[] { "FirstPlayerHero.json", "SecondPlayerHero.json" }) File.Delete(Json(file));
            Do("button GameManager WriteToJson");
            // The second hero of each list must appear in its side's file.
            Assert.Contains($"\"name\": \"{Mine[1]}\"", File.ReadAllText(Json("FirstPlayerHero.json")));
            Assert.Contains($"\"name\": \"{Theirs[1]}\"", File.ReadAllText(Json("SecondPlayerHero.json")));

            duel.FirstDraw();
            // A dead card sits in a slot whose parent is the player's graveyard.
            Func<string, bool> dead = card => Go(card).transform.parent.parent.name == "Graveyard (Player)";
            Do("button NumberCard_Player_Human_3 Die"); // the Slot's button
            W(() => dead("NumberCard_Player_Human_3"), "Slot.Die");
            On(() => Go("NumberCard_Player_Demon_2").GetComponent<NumberCard>().Die()); // its own Die button is behind the Slot's
            W(() => dead("NumberCard_Player_Demon_2"), "Card.Die");
            // Only the player's graveyard has IsPlayer set.
            Assert.Equal((true, false), On(() => (Go("Graveyard (Player)").GetComponent<Graveyard>().IsPlayer, Go("Graveyard (Enemy)").GetComponent<Graveyard>().IsPlayer)));

            Do("button player_Dice_Visual FlipCard");
            // FlipCard turns the dice card sprite 180 degrees about y.
            W(() => Go("player_Dice_Visual").GetComponentInChildren<CardSprite>().transform.localEulerAngles.y == 180, "flip");
            Do("button Dice_Rolling_Canvas test");
            W(() => Rect("player_Dice_Slot").anchoredPosition == new Vector2(715, -780), "roll");
            Do("button Test_Game_Object Test");
            // Only x and y are compared.
            W(() => Near((Vector2)Go("Test_Game_Object").transform.position, new Vector2(8, 7)), "test");

            Do("button Notification_Text ShowTest");
            // The notice text is set at once; its alpha then fades in to 1 and back to 0.
            Assert.Equal("Must be in defense state", Duel.Notice);
            W(() => Alpha("Notification_Text") == 1, "shown");
            W(() => Alpha("Notification_Text") == 0, "hidden");
            Menu.AssertNoErrors();
        }

        [Fact]
        public void LayoutHelpersArrangeTheirOwnCardsFollowADragAndDoTheirSums()
        {
            using var duel = new Duel(game, Mine, Theirs);
            // Op 36 carries the shuffled deck as a JSON list of card names.
            var deck = System.Text.Json.JsonSerializer.Deserialize<Deck>(duel.Opponent.WaitFor(36)).list;
            // Sorted, both lists hold the same cards, duplicates included.
            Assert.Equal(Scenes.Deck().OrderBy(c => c), deck.OrderBy(c => c)); // Shuffle: the same cards
            Assert.NotEqual(Scenes.Deck(), deck); // in another order
            duel.FirstDraw();

            // Objects are named with a 1-based suffix, so index i finds name + (i + 1).
            Func<string, int, Vector3> card = (name, i) => Go(name + (i + 1)).transform.position;
            // Card i sits at x offset i - 1 and y offset sin(i) * 0.2: 0, about 0.168 and about
            // 0.182.
            W(() => Enumerable.Range(0, 3).All(i => Go("Layout_Card_" + (i + 1)).transform.parent.name == "Horizontal_Card_Layout"
                && Near(card("Layout_Card_", i), Go("Horizontal_Card_Layout").transform.position + new Vector3(i - 1, Mathf.Sin(i) * 0.2f, 0))), "layout");
            // The three test cards sit at x -5, 0 and 5, the middle one raised by 2.
            W(() => Enumerable.Range(0, 3).All(i => Near(card("Hand_Test_Card_", i),
                Go("Hand_Test").transform.position + new Vector3(5 * i - 5, i == 1 ? 2 : 0, 0))), "curve");

            // a drag over frames: it follows the pointer until the drag ends
            var target = On(() => Go("Hand (Player)").transform.position);
            var test = On(() => Go("Test_Game_Object").GetComponent<TestGameObject>());
            var data = new UnityEngine.EventSystems.PointerEventData();
            // The pointer is put at the hand's world position before the drag step.
            On(() => { test.OnBeginDrag(data); Input.mousePosition = target; test.OnDrag(data); });
            W(() => Near((Vector2)test.transform.position, (Vector2)target), "follow");
            On(() => test.OnEndDrag(data));

            // Expected: anchoring to the centre keeps the position, stretching keeps it too,
            // anchors run from 0 to 1 in x, and the rect keeps its size.
            Assert.Equal((true, true, (0f, 1f), true), On(() =>
            {
                var rt = Rect("Anchor_Modifier");
                rt.anchoredPosition = new Vector2(30, 40);
                Vector3 start = rt.position;
                var size = rt.rect.size;
                AnchorModifier.SetAnchorsWithoutMoving(rt, Vector2.one / 2, Vector2.one / 2); // as Slot places a card
                bool kept = rt.position == start;
                rt.GetComponent<AnchorModifier>().ModifyAnchors(); // stretched across: x 0..1
                return (kept, rt.position == start, (rt.anchorMin.x, rt.anchorMax.x), rt.rect.size == size);
            }));

            // Remap as Slot.NormalizedPosition uses it: a hand card's place from 0 to 1
            Assert.All(On(() => Go("Hand (Player)").transform is var hand ? hand.Cast<Transform>().Where(c => c.CompareTag("Slot"))
                    .Select(c => (c.GetChild(0).GetComponent<Slot>().NormalizedPosition(), (float)c.GetSiblingIndex() / (hand.childCount - 1))).ToList() : null),
                p => Assert.Equal(p.Item2, p.Item1, 3));
            // 3 is halfway through 0..6, so it maps to 0.5 in 0..1.
            Assert.Equal(0.5f, 3f.Remap(0, 6, 0, 1));
        }
    }
}
