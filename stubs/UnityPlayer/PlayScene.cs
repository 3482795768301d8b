// Stand-in for the Unity scene Play_Scene and its prefabs (the card, the card visual, the chain effect), composed
// in code with the names the scripts look up and the fields a scene would bind.
using System;
using System.Collections.Generic;
using System.Linq;
using Cards;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static partial class Scenes
    {
        /// <summary>The deck each player brings: one number card per trait and power, and the spells that are dealt.</summary>
        public static readonly string[] DeckSpells =
            { "GuongPhanChieu", "HoaHuyetTran", "HoanLucBinh", "PhaTuTran", "PhanCong", "SongLoiKiem", "TangMocThuong", "TranPhapTran", "TrieuLucTinh" };

        public static IEnumerable<string> Deck() =>
            Enum.GetNames(typeof(Trait)).SelectMany(t => Enumerable.Range(1, 6).Select(p => $"Number_{t}_{p}")).Concat(DeckSpells);

        private static void BuildPlayScene()
        {
            GameObject cardPrefab = null, visualPrefab = null, chainPrefab = null;
            Engine.Build(() =>
            {
                visualPrefab = CardVisualObject("CardVisual", null);
                cardPrefab = UI("Card", null);
                cardPrefab.tag = "Slot";
                var slot = UI("Card_Slot", cardPrefab.transform, typeof(Image), typeof(Slot), typeof(CardInitializer));
                slot.GetComponent<Slot>().cardVisual = visualPrefab.GetComponent<CardVisual>();
                chainPrefab = UI("ChainEffect", null, typeof(Canvas), typeof(Image), typeof(ChainEffect));
            }, asset: true);

            var mainCamera = new GameObject("Main Camera", typeof(Camera), typeof(CameraMovement)) { tag = "MainCamera" };
            Set(mainCamera.GetComponent<CameraMovement>(), "moveDuration", 0.5f);
            new GameObject("Card_Camera", typeof(Camera));

            var turn = new GameObject("TurnManager", typeof(TurnManager), typeof(PhaseTransitionController)).GetComponent<TurnManager>();
            var chain = new GameObject("ChainManager", typeof(ChainManager)).GetComponent<ChainManager>();
            var canvas = UI("Canvas", null, typeof(Canvas)).transform;
            chain.chainEffect = chainPrefab.GetComponent<ChainEffect>();
            chain.chainEffectSpawnSection = (RectTransform)UI("Chain_Effect_Spawn_Section", canvas).transform;

            var board = UI("Board", canvas, typeof(Shakeable)).transform;
            var handReset = UI("Hand_Reset_Section", canvas, typeof(Image), typeof(HandResetSection), typeof(Button));
            UI("Card_Deal_Section", canvas, typeof(Image), typeof(CardDealSection));
            var playerHand = HandObject("Hand (Player)", board, true);
            var opponentHand = HandObject("Hand (Enemy)", board, false);
            handReset.GetComponent<Button>().onClick.AddListener(playerHand.ShrinkInCards);

            var holders = new[] { ("Number_Card_Holder", CardHolderType.Num), ("Spell_Card_Holder", CardHolderType.Spell) }
                .SelectMany(h => new[] { true, false }.Select(isPlayer =>
                {
                    var holder = UI($"{h.Item1} ({(isPlayer ? "Player" : "Enemy")})", board, typeof(Image), typeof(CardHolder)).GetComponent<CardHolder>();
                    holder.cardHolderType = h.Item2;
                    Set(holder, "isPlayer", isPlayer);
                    Set(holder, "highlight", holder.GetComponent<Image>());
                    return holder;
                })).ToArray();

            var playerManager = CardManagerObject("=====Green_Side=====", board, cardPrefab, true);
            var opponentManager = CardManagerObject("=====Red_Side=====", board, cardPrefab, false);

            var holderManager = new GameObject("CardHolderManager", typeof(CardHolderManager)).GetComponent<CardHolderManager>();
            holderManager.playerCardManager = playerManager;
            holderManager.opponentCardManager = opponentManager;
            holderManager.playerHand = playerHand;
            holderManager.opponentHand = opponentHand;
            Set(holderManager, "cardHolders", holders);
            holderManager.numberCardHolder = holders[0];
            holderManager.spellCardHolder = holders[2];

            var game = new GameObject("GameManager", typeof(GameManager)).GetComponent<GameManager>();
            game.turnManager = turn;
            game.chainManager = chain;
            game.playerCardManager = playerManager;
            game.opponentCardManager = opponentManager;
            game.cardDataListFirst = Deck().Select(Asset).ToList();

            var combat = new GameObject("CombatManager", typeof(CombatManager)).GetComponent<CombatManager>();
            combat.playerPower = UI("Player_Power", canvas, typeof(TMPro.TextMeshProUGUI), typeof(PowerNumber)).GetComponent<PowerNumber>();
            combat.opponentPower = UI("Opponent_Power", canvas, typeof(TMPro.TextMeshProUGUI), typeof(PowerNumber)).GetComponent<PowerNumber>();

            var health = new GameObject("HealthManager", typeof(HealthManager)).GetComponent<HealthManager>();
            health.playerHealth = HealthObject("Player_Health", canvas);
            health.opponentHealth = HealthObject("Opponent_Health", canvas);

            var graveyards = new GameObject("GraveyardManager", typeof(GraveyardManager)).GetComponent<GraveyardManager>();
            graveyards.playerGraveyard = UI<Graveyard>("Graveyard (Player)", board);
            graveyards.opponentGraveyard = UI<Graveyard>("Graveyard (Enemy)", board);

            var play = new GameObject("PlaySceneManager", typeof(PlaySceneManager)).GetComponent<PlaySceneManager>();
            play.playerGraveyard = (RectTransform)graveyards.playerGraveyard.transform;
            play.opponentGraveyard = (RectTransform)graveyards.opponentGraveyard.transform;
            play.chainManager = chain;
            play.diceRollingCanvas = DiceObject(canvas);
            play.skillPopupCanvas = SkillPopupObject(canvas);

            var detail = UI("Card_Detail", canvas, typeof(CanvasGroup), typeof(CardDetail)).GetComponent<CardDetail>();
            Set(detail, "cardElementImage", UI<Image>("Card_Detail_Element", detail.transform));
            Set(detail, "cardName", Text("Card_Detail_Name", detail.transform));
            Set(detail, "cardDescription", Text("Card_Detail_Description", detail.transform));
            Set(detail, "cardImage", UI<Image>("Card_Detail_Image", detail.transform));
            Set(detail, "mainSkillBox", SkillBox("Card_Detail_Main_Skill", detail.transform, "Main"));
            Set(detail, "subSkillBox", SkillBox("Card_Detail_Sub_Skill", detail.transform, "Sub"));
            Button("Card_Detail_Close_Button", detail.transform, detail.Hide);

            var notification = UI("Notification_Text", canvas, typeof(CanvasGroup), typeof(NotificationText));
            notification.GetComponent<CanvasGroup>().alpha = 0;
            Text("Notification_Message", notification.transform);

            var switchTurn = UI("Switch_Turn_Button", canvas, typeof(Image), typeof(Button), typeof(SwitchTurnButton)).GetComponent<SwitchTurnButton>();
            var turnIcon = UI("Turn_Icon", switchTurn.transform);
            Set(switchTurn, "turnIcon", turnIcon.transform);
            Set(switchTurn, "playerTurnIcon", UI<Image>("Player_Turn_Icon", turnIcon.transform));
            Set(switchTurn, "opponentTurnIcon", UI<Image>("Opponent_Turn_Icon", turnIcon.transform));

            Set(UI<UIManager>("UI_Manager", canvas), "textMeshProUGUI", Text("Phase_Text", canvas));
            var indicator = UI("Turn_Indicator", canvas, typeof(Image), typeof(TurnIndicator)).GetComponent<TurnIndicator>();
            Set(indicator, "red", new Color32(216, 44, 0, 255));
            Set(indicator, "black", new Color32(20, 20, 20, 255));
            Text("Player_Info_Name", UI<PlayerInfo>("Player_Info", canvas).transform);
            UI("Combat_Canvas", canvas, typeof(CanvasGroup), typeof(CombatCanvas));
            new GameObject("SpellPhaseManager", typeof(SpellPhaseManager));
            new GameObject("NumberSection", typeof(NumberSection));

            // the layout helpers, each with cards of its own, and the scripts that only stand in the scene
            var layout = UI<HorizontalCardLayoutGroup>("Horizontal_Card_Layout", canvas);
            layout.cards = Enumerable.Range(1, 3).Select(i => UI("Layout_Card_" + i, canvas)).ToArray();
            var handTest = UI<HandTest>("Hand_Test", canvas);
            Set(handTest, "positionCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)));
            Set(handTest, "cards", Enumerable.Range(1, 3).Select(i => UI("Hand_Test_Card_" + i, handTest.transform)).ToList());
            var testObject = UI<TestGameObject>("Test_Game_Object", canvas);
            UI("Test_Game_Object_Face", testObject.transform);
            testObject.followSpeed = 10;
            testObject.followRotationSpeed = 10;
            UI<AnchorModifier>("Anchor_Modifier", canvas);
            new GameObject("Card_Shuffler", typeof(CardShuffler), typeof(DataOfCard), typeof(CardEffect));

            var turnState = UI<TurnStateManager>("Turn_State_Manager", canvas);
            var playerState = UI("Player_Turn_State", turnState.transform);
            var stateSlot = UI("Turn_State_Slot", playerState.transform);
            Set(turnState, "playerTurnStateHolderTransform", playerState.transform);
            Set(turnState, "opponentTurnStateHolderTransform", UI("Opponent_Turn_State", turnState.transform).transform);
            Set(turnState, "turnStateSlot", (RectTransform)stateSlot.transform);
            Set(turnState, "turnStateIcon", CardVisualObject("Turn_State_Icon", stateSlot.transform).GetComponent<CardVisual>());
        }

        private static GameObject CardVisualObject(string name, Transform parent)
        {
            var go = UI(name, parent, typeof(Canvas), typeof(CanvasGroup), typeof(CardVisual));
            var visual = go.GetComponent<CardVisual>();
            var shake = UI("Shake_Parent", go.transform);
            var tilt = UI("Tilt_Parent", shake.transform);
            var sprite = UI("CardSprite", tilt.transform, typeof(Image), typeof(Canvas), typeof(CardSprite)).GetComponent<CardSprite>();
            Set(sprite, "backImage", UI<Image>("Back_Image", sprite.transform));
            Set(sprite, "border", UI<Image>("Border", sprite.transform));
            Set(sprite, "healthText", Text("Health_Text", sprite.transform));
            Set(sprite, "numberCardTrait", Text("Trait_Text", sprite.transform));
            Set(sprite, "subText", Text("Sub_Text", sprite.transform));
            Set(visual, "cardSprite", sprite);
            Set(visual, "shadow", (RectTransform)UI("Shadow", go.transform, typeof(Image)).transform);
            Set(visual, "shakeParent", (RectTransform)shake.transform);
            Set(visual, "tiltParent", (RectTransform)tilt.transform);
            Set(visual, "followSpeed", 15f);
            Set(visual, "rotationAmount", 20f);
            Set(visual, "rotationSpeed", 20f);
            Set(visual, "tiltSpeed", 20f);
            Set(visual, "scaleEnter", 1.15f);
            Set(visual, "scaleExit", 1f);
            foreach (var curve in new[] { "playerCurve", "opponentCurve" })
            {
                var parameters = ScriptableObject.CreateInstance<CurveParameters>();
                parameters.positioning = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
                parameters.rotation = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, -1));
                Set(visual, curve, parameters);
            }
            return go;
        }

        private static Hand HandObject(string name, Transform parent, bool isPlayer)
        {
            var hand = UI<Hand>(name, parent);
            hand.isPlayer = isPlayer;
            hand.spreadOutY = isPlayer ? -50 : 50;
            hand.shrinkInY = -212;
            var spread = Button(name.Replace("Hand", "Hand_Spread_Button"), hand.transform, hand.SpreadOutCards);
            Set(hand, "spreadShrinkButton", spread.GetComponent<Image>());
            return hand;
        }

        private static CardManager CardManagerObject(string name, Transform parent, GameObject cardPrefab, bool isPlayer)
        {
            var side = isPlayer ? "Player" : "Enemy";
            var manager = UI<CardManager>(name, parent);
            manager.heroCardInitializers = Enumerable.Range(1, 5).Select(i =>
            {
                var position = UI($"{side}_Hero_Position_{i}", manager.transform, typeof(Image));
                var hero = UI($"{side}_Hero_Slot_{i}", position.transform, typeof(Image), typeof(Slot), typeof(CardInitializer));
                Set(hero.GetComponent<Slot>(), "isChampion", true);
                hero.GetComponent<Slot>().cardVisual = cardPrefab.transform.GetChild(0).GetComponent<Slot>().cardVisual;
                return hero.GetComponent<CardInitializer>();
            }).ToArray();
            manager.deck = UI($"{side}_Deck", manager.transform).transform;
            manager.cardHolder = UI($"{side}_Card_Visuals", parent).transform;
            UI($"{side}_Hero_Visuals", manager.cardHolder);
            UI($"{side}_Other_Visuals", manager.cardHolder);
            manager.tempHolder = UI($"{side}_Temp_Holder", parent).transform;
            manager.cardInitializer = cardPrefab;
            return manager;
        }

        private static PlayerHealth HealthObject(string name, Transform parent)
        {
            var health = UI<PlayerHealth>(name, parent);
            health.health = 30;
            Set(health, "currentHealth", Text(name + "_Text", health.transform, "30"));
            Set(health, "changedHealth", Text(name + "_Changed_Text", health.transform));
            return health;
        }

        private static DiceRollingCanvas DiceObject(Transform parent)
        {
            var dice = UI("Dice_Rolling_Canvas", parent, typeof(CanvasGroup), typeof(DiceRollingCanvas)).GetComponent<DiceRollingCanvas>();
            Set(dice, "background", UI<Image>("Dice_Background", dice.transform));
            foreach (var side in new[] { "player", "opponent" })
            {
                var slotParent = UI(side + "_Dice_Slot", dice.transform);
                var slot = UI(side + "_Dice", slotParent.transform, typeof(Image), typeof(Slot)).GetComponent<Slot>();
                slot.cardVisual = CardVisualObject(side + "_Dice_Visual", slotParent.transform).GetComponent<CardVisual>();
                Set(dice, side + "DiceSlot", (RectTransform)slotParent.transform);
            }
            Set(dice, "numberCardSprites", Enumerable.Range(1, 6).Select(i => Resources.Load<Sprite>("Number_Cards/JALDALIX-card-" + i)).ToArray());
            return dice;
        }

        private static SkillBoxInformation SkillBox(string name, Transform parent, string skillType)
        {
            var box = UI(name, parent, typeof(CanvasGroup), typeof(SkillBoxInformation)).GetComponent<SkillBoxInformation>();
            var field = typeof(SkillBoxInformation).GetField("skillType", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            field.SetValue(box, Enum.Parse(field.FieldType, skillType));
            Set(box, "contentText", Text(name + "_Text", box.transform));
            return box;
        }

        private static SkillPopupCanvas SkillPopupObject(Transform parent)
        {
            var popup = UI("Skill_Popup_Canvas", parent, typeof(CanvasGroup), typeof(SkillPopupCanvas)).GetComponent<SkillPopupCanvas>();
            Set(popup, "heroCardImage", UI<Image>("Skill_Popup_Image", popup.transform));
            Set(popup, "mainSkillBox", SkillBox("Skill_Popup_Main_Skill", popup.transform, "Main"));
            Set(popup, "subSkillBox", SkillBox("Skill_Popup_Sub_Skill", popup.transform, "Sub"));
            var confirm = UI("Confirm_Button", popup.transform, typeof(Image), typeof(Button), typeof(CanvasGroup), typeof(ConfirmButton));
            Text("Confirm_Button_Text", confirm.transform, "Use now");
            Set(popup, "confirmButton", confirm.GetComponent<ConfirmButton>());
            var reset = UI("Reset_Button", popup.transform, typeof(Image), typeof(Button), typeof(CanvasGroup), typeof(ResetButton));
            Text("Reset_Button_Text", reset.transform, "Cancel");
            Set(popup, "resetButtonButton", reset.GetComponent<ResetButton>());
            // SkillPopupCanvas.Confirm: puts the selected card into the chain, or lets a target-choosing card choose
            Text("Chain_Button_Text", Button("Chain_Button", popup.transform, popup.Confirm).transform, "Add to chain");
            return popup;
        }
    }
}
