/*
 * Runs the tutorial's title steps against canned server data and checks the scenes, requests and
 * user state they lead to. StartTutorialUser brings a saved tutorial device to the title, swaps in
 * a hand-built tutorial panel and taps the title. Each test then either walks the nickname,
 * download, opening and character screens, or jumps its saved step to Battle and opens the start
 * panel through GoToTutorialStart. PressOk confirms the short notice that some steps raise.
 * Requests shows which API and asset bundle paths the program called, and the scenes it loaded are
 * read from Player.SceneLoads.
 */
using System.Linq;
using Burst.Shared.Dto.Top;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Tutorial
{
    public class TopTutorialTests : TutorialHost
    {
        /// <summary>
        /// A player in the tutorial (signed in, at the nickname step) taps the title and is routed
        /// by their saved step.
        /// </summary>
        private static TopManager StartTutorialUser()
        {
            BeginOnTutorialData();
            // The device GUID and password are put in PlayerPrefs before TopManager is added, so
            // they are in place when its frames start to run.
            PlayerPrefs.SetString("?0naoRGE&P&kty9z", GlobalObject.Instance.DeviceGuid);
            PlayerPrefs.SetString("Wx3-qBrOpf2SiM3I", GlobalObject.Instance.DevicePassword);
            var top = new GameObject("TopManager").AddComponent<TopManager>();
            // The TopManager's own panel prefab is destroyed and replaced with one built here,
            // whose screens are plain inactive objects.
            Object.Destroy(top.TutorialPanelPrefab);
            top.TutorialPanelPrefab = TutorialPanelPrefab();
            Assert.True(Player.RunUntil(() => top.IsDownloaded, 10), "no user data");
            Assert.True(Player.RunUntil(() => top.TopController.gameObject.activeSelf, 10), "no title");
            Assert.True(GlobalObject.Instance.IsTutorial);

            // The title's click trigger only appears once the title waits for a tap, so the test
            // waits for it and then calls OnPointerClick directly as a tap.
            Assert.True(Player.RunUntil(() => top.TopController.GetComponent<ObservablePointerClickTrigger>() != null, 5), "title not waiting for a tap");
            ((IPointerClickHandler)top.TopController.GetComponent<ObservablePointerClickTrigger>()).OnPointerClick(new PointerEventData(null));
            return top;
        }

        /// <summary>
        /// The tutorial panel as its prefab holds it: the screens (canvas groups) start hidden, the transfer
        /// screen beside the nickname screen, three character cards.
        /// </summary>
        private static GameObject TutorialPanelPrefab()
        {
            var prefab = new GameObject("TutorialPanel (prefab)");
            var panel = prefab.AddComponent<TutorialPanelPrefabController>();
            // Replaces a placeholder screen with a new inactive object of the same type, named
            // after it and parented under the prefab. A CanvasGroup is added before the screen
            // component itself.
            T Screen<T>(T placeholder) where T : Component
            {
                placeholder.gameObject.SetActive(false);
                Object.Destroy(placeholder.gameObject);
                var go = new GameObject(typeof(T).Name);
                go.SetActive(false);
                go.transform.SetParent(prefab.transform, false);
                go.AddComponent<CanvasGroup>();
                return go.AddComponent<T>();
            }

            panel.TutorialNicknameController = Screen(panel.TutorialNicknameController);
            // This has to follow the nickname line, because it reads the placeholder from the new
            // nickname controller. The transfer screen is still parented under the prefab, not
            // under the nickname screen.
            panel.TutorialNicknameController.TutorialTransferController = Screen(panel.TutorialNicknameController.TutorialTransferController);
            panel.TutorialDownloadController = Screen(panel.TutorialDownloadController);
            panel.TutorialCharacterSelectController = Screen(panel.TutorialCharacterSelectController);
            panel.TutorialStartController = Screen(panel.TutorialStartController);
            var cards = panel.TutorialCharacterSelectController.TutorialCharactersPrefabController;
            // The card list gets three cards, each placed under the cards object's transform.
            cards.TutorialCharacterPrefabControllers = Enumerable.Range(0, 3).Select(i =>
            {
                var card = new GameObject("Card" + i).AddComponent<TutorialCharacterPrefabController>();
                card.transform.SetParent(cards.transform, false);
                return card;
            }).ToArray();
            return prefab;
        }

        private static void PressOk()
        {
            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 5), "no notice");
            notice.OkButton.onClick.Invoke();
            // OnHideEnd is called here instead of waiting for the notice's hide to finish on its
            // own.
            notice.OnHideEnd();
        }

        /// <summary>
        /// The tutorial's opening: the nickname is sent and the server's tutorial user taken, the
        /// first download fetches every bundle its list names, the opening plays after Next, the
        /// character chosen is sent, and the tutorial's start panel offers the battle.
        /// </summary>
        [Fact]
        public void ANewPlayerNamesThemselvesDownloadsWatchesTheOpeningAndChoosesACharacter()
        {
            var top = StartTutorialUser();
            var nickname = top.TutorialNicknameController;
            Assert.True(Player.RunUntil(() => nickname.gameObject.activeSelf && top.CurrentController == nickname, 5), "no nickname panel");

            // Pressing with an empty input field must send no UpdateNickname request, checked half
            // a second later.
            nickname.Button.onClick.Invoke();
            Wait(0.5f);
            Assert.Empty(Requests("/api/TopApi/UpdateNickname"));
            nickname.InputField.text = "ゆうしゃ";
            // More than two seconds of game time pass between the two presses before the named
            // press is made.
            Wait(2.1f);
            nickname.Button.onClick.Invoke();

            var download = top.TutorialDownloadController;
            Assert.True(Player.RunUntil(() => download.gameObject.activeSelf, 10), "no download panel");
            Assert.Equal(TutorialState.DownloadResource, GlobalObject.Instance.TutorialUser.TutorialStatus);
            Assert.Equal("ゆうしゃ", GlobalObject.Instance.UserInfo.Nickname);
            // The download may take up to 15 seconds. When it ends, the progress panel is hidden,
            // Next is shown, the slider reads 3, and the character/full/13 bundle has been
            // requested.
            Assert.True(Player.RunUntil(() => !download.ProgressPanel.activeSelf, 15), "the download never ended");
            Assert.True(download.NextButton.gameObject.activeSelf);
            Assert.Equal(3f, download.ProgressSlider.value);
            Assert.NotEmpty(Requests("/assetbundles/Android/character/full/13"));

            var select = top.TutorialCharacterSelectController;
            var cards = select.TutorialCharactersPrefabController;
            download.NextButton.onClick.Invoke();
            // Next plays the opening first, so the character select shows only after it. The
            // opening bundle must be fetched exactly once.
            Assert.True(Player.RunUntil(() => select.gameObject.activeSelf && top.CurrentController == select, 15), "no character select after the opening");
            Assert.Single(Requests("/assetbundles/Android/top/opening"));
            Assert.True(Player.RunUntil(() => cards.CurrentCharacter != null, 5), "no cards");
            Assert.Equal("炎の剣士", cards.CurrentCharacter.CharacterMaster.Name);

            select.Button.onClick.Invoke();
            // The choice is confirmed in a notice. The start panel, the single SelectCharacter
            // request and the Battle status are checked only after OK.
            PressOk();
            var start = top.TutorialStartController;
            Assert.True(Player.RunUntil(() => start.gameObject.activeSelf, 10), "no tutorial start");
            Assert.Single(Requests("/api/TopApi/SelectCharacter"));
            Assert.Equal(TutorialState.Battle, GlobalObject.Instance.TutorialUser.TutorialStatus);
            Assert.True(start.GoToBattleButton.gameObject.activeSelf);
        }

        /// <summary>
        /// The tutorial start's battle button asks the server for the tutorial battle and takes
        /// it to the battle's loading scene in the battle's data holder.
        /// </summary>
        [Fact]
        public void TheBattleButtonTakesTheServersTutorialBattleToTheBattlesLoadingScene()
        {
            var top = StartTutorialUser();
            // The saved step is set to Battle by hand, which skips the opening screens before the
            // start panel is opened.
            GlobalObject.Instance.TutorialUser.TutorialStatus = TutorialState.Battle;
            var start = top.TutorialStartController;
            top.GoToTutorialStart();
            Assert.True(Player.RunUntil(() => start.gameObject.activeSelf, 10), "no tutorial start");
            // Half a second of game time passes before the button press, as it does in the skip
            // test.
            Wait(0.5f);

            start.GoToBattleButton.onClick.Invoke();

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("PreBattleScene"), 10), "no battle");
            Assert.Single(Requests("/api/BattleApi/CreateBattle"));
            var holder = BattleDataHolder.Instance;
            Assert.True(holder.IsTutorial);
            // The player names come from the CreateBattle answer in the tutorial data, which the
            // data holder now carries.
            Assert.Equal(new[] { "炎の剣士", "水の術師" }, holder.BattleApiModel.Players.Select(x => x.Name));
        }

        /// <summary>
        /// Skipping the tutorial takes the server's gold and free diamonds, ends the tutorial and
        /// goes home.
        /// </summary>
        [Fact]
        public void SkippingTheTutorialTakesTheServersRewardsAndGoesHome()
        {
            var top = StartTutorialUser();
            GlobalObject.Instance.TutorialUser.TutorialStatus = TutorialState.Battle;
            var start = top.TutorialStartController;
            top.GoToTutorialStart();
            Assert.True(Player.RunUntil(() => start.gameObject.activeSelf, 10), "no tutorial start");
            Wait(0.5f);

            start.SkipButton.onClick.Invoke();

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("HomeScene"), 10), "not home");
            // The gold and free diamonds are the values in the SkipTutorial answer of the tutorial
            // data, and IsTutorial is cleared.
            Assert.Equal(3000, GlobalObject.Instance.UserInfo.Gold);
            Assert.Equal(25, GlobalObject.Instance.UserInfo.FreeDiamond);
            Assert.False(GlobalObject.Instance.IsTutorial);
            Assert.Single(Requests("/api/UserInfoApi/SkipTutorial"));
        }
    }
}
