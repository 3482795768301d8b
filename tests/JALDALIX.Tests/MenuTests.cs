/*
 * Checks app start and the LoginScene main menu for a single player: the start-up settings, the
 * move from the main body to the mode body, picking heroes into five slots and its limits, the
 * hover border, and the resolution set for the lobby. Each value is read on the engine's main
 * thread through Game.OnMain or Menu, and animated states are awaited with Game.WaitUntil, not
 * read once.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace JALDALIX.Tests
{
    /// <summary>JOBS.md 1, 3, 4, 8: app start and the main menu of LoginScene, one player.</summary>
    [Collection("game")]
    public class MenuTests
    {
        private readonly Game game;

        public MenuTests(Game game) => this.game = game;

        [Fact]
        public void AppStartConfiguresTheAppAndLoadsLoginScene()
        {
            // Multitouch is turned on first, so finding it off afterwards shows that app start
            // disabled it.
            Game.OnMain(() => Input.multiTouchEnabled = true);
            game.StartFromLauncher();
            Game.WaitUntil(() => SceneManager.activeScene == "LoginScene" && GameObject.Find("Choose_Mode_Button") != null, "LoginScene");

            Assert.False(Game.OnMain(() => Input.multiTouchEnabled));
            // The launcher's App object is gone once LoginScene is active.
            Assert.Null(Game.Find("App"));
            Menu.AssertNoErrors();
        }

        [Fact]
        public void ChooseModeHidesTheMainBodyThenShowsTheModeBody()
        {
            Menu.LogIn(game);
            Assert.Equal(0, Menu.Group("Body_Mode").alpha);
            // Records the main body's rest position, to compare with its position once it is shown
            // again.
            var rest = Game.OnMain(() => ((RectTransform)GameObject.Find("Body_Main").transform).anchoredPosition);

            Game.Do("click Choose_Mode_Button");
            Game.WaitUntil(() => !GameObject.Find("Body_Main").GetComponent<CanvasGroup>().interactable, "main body hidden");
            // Right after the main body stops taking input, the mode body still does not take any.
            Assert.False(Menu.Group("Body_Mode").interactable); // the mode body comes only after the main one went
            Game.WaitUntil(() => Menu.Group("Body_Main").alpha == 0 && Menu.Group("Body_Mode").alpha == 1 && Menu.Group("Body_Mode").interactable, "mode body shown");
            Assert.False(Menu.Group("Body_Main").blocksRaycasts);

            // shown again after its hide, the body stands where it stood
            Game.OnMain(() => { MainMenu.MainMenuManager.Instance.bodyMain.Show(); return 0; });
            // Waits for the tween on the main body to end, so the position compared next is final.
            Game.WaitUntil(() => Menu.Group("Body_Main").alpha == 1 && !DG.Tweening.DOTween.IsTweening(GameObject.Find("Body_Main").transform), "main body shown again");
            Assert.Equal(rest, Game.OnMain(() => ((RectTransform)GameObject.Find("Body_Main").transform).anchoredPosition));
        }

        [Fact]
        public void PickedHeroesFillTheSlotsSpacedAndAGivenBackHeroCanBePickedAgainBeforeConfirm()
        {
            Menu.LogIn(game);
            Menu.ChooseMode();
            Menu.Pick(Menu.Heroes.Take(5).ToArray());
            // Slots show the display names, with spaces, in pick order, and the deck list holds
            // the asset names in the same order.
            Assert.Equal(new[] { "Chau Phong Ma", "An Lac Tru", "Ngo Cong", "Tam Vi Ho", "Son Da Nhan" },
                Enumerable.Range(1, 5).Select(i => Menu.Text("Selected_Hero_Name_" + i)));
            Assert.Equal(Menu.Heroes.Take(5), Game.OnMain(() => PlayerDeckManager.Instance.cardScriptableObjectsList.Select(c => c.name).ToList()));

            // Clicking a filled slot empties it, removes the hero from the deck, and makes the
            // hero selectable again.
            Game.Do("click Selected_Hero_2");
            Assert.Equal("", Menu.Text("Selected_Hero_Name_2"));
            Assert.DoesNotContain("AnLacTru", Game.OnMain(() => PlayerDeckManager.Instance.cardScriptableObjectsList.Select(c => c.name).ToList()));
            Assert.False(Game.OnMain(() => GameObject.Find("Hero_AnLacTru").GetComponent<SelectingHero>().isSelected));

            Menu.Pick("CuuDaTuong");
            // The hero picked next fills the freed second slot.
            Assert.Equal("Cuu Da Tuong", Menu.Text("Selected_Hero_Name_2"));
            Game.Do("click Confirm_Heroes_Button");
            var selection = Menu.Group("Hero_Selection");
            // Confirming with five heroes hides the selection: alpha 0, not interactable, and not
            // blocking raycasts.
            Assert.Equal((0f, false, false), Game.OnMain(() => (selection.alpha, selection.interactable, selection.blocksRaycasts)));
        }

        [Fact]
        public void FiveHeroesAtMostAndConfirmRefusesFewer()
        {
            Menu.LogIn(game);
            Menu.ChooseMode();
            Menu.Pick(Menu.Heroes.Take(4).ToArray());
            Game.Do("click Confirm_Heroes_Button");
            // With four heroes, confirming does nothing and the selection stays at alpha 1.
            Assert.Equal(1, Menu.Group("Hero_Selection").alpha);

            Menu.Pick(Menu.Heroes.Skip(4).ToArray()); // the 5th fits, the 6th is refused
            // Only five heroes are counted and shown; the sixth hero stays unselected.
            Assert.Equal(5, Menu.Picked());
            Assert.Equal(5, Enumerable.Range(1, 5).Count(i => Menu.Text("Selected_Hero_Name_" + i) != ""));
            Assert.False(Game.OnMain(() => GameObject.Find("Hero_" + Menu.Heroes[5]).GetComponent<SelectingHero>().isSelected));
        }

        [Fact]
        public void HoverPunchesAndLightsTheBorderLeaveFadesItAndTheLobbySetsTheResolution()
        {
            // An 800x600 full-screen window is set first, so 1920x1080 windowed after login shows
            // that the lobby set it.
            Game.OnMain(() => { Screen.SetResolution(800, 600, FullScreenMode.FullScreenWindow); return 0; });
            Menu.LogIn(game);
            Assert.Equal((1920, 1080, FullScreenMode.Windowed), Game.OnMain(() => (Screen.width, Screen.height, Screen.fullScreenMode)));

            // Reads the border's alpha; it runs on the main thread through OnMain or inside
            // WaitUntil.
            float Border() => GameObject.Find("Border_Line").GetComponent<Image>().color.a;
            Assert.Equal(0, Game.OnMain(Border));
            Game.Do("hover Choose_Mode_Button");
            // Hovering lights the border to alpha 1, leaving fades it back to 0, and the punch
            // returns the button to scale one.
            Game.WaitUntil(() => Border() == 1, "border lit");
            Game.Do("leave Choose_Mode_Button");
            Game.WaitUntil(() => Border() == 0, "border faded");
            Assert.Equal(Vector3.one, Game.OnMain(() => GameObject.Find("Choose_Mode_Button").transform.localScale));
        }
    }
}
