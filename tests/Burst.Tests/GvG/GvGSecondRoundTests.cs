using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.GvG
{
    /// <summary>
    /// The finals' screen (GvGSecondRoundScene) on the server's match data: a member of the other
    /// team is attacked for the chosen turns, once confirmed, in a battle the server creates.
    /// </summary>
    public class GvGSecondRoundTests : GvGHost
    {
        private static UIGvGSecondRoundManager OpenSecondRound()
        {
            BeginOnGvGData();
            // The loaded motions are kept for the app's life: a test starts from none.
            UIGvGSecondRoundManager.MotionDict.Clear();
            GlobalObject.Instance.GvGId = 31;
            GlobalObject.Instance.UserInfo.TeamId = 77;
            var root = new GameObject("UIGvGSecondRoundManager");
            root.SetActive(false);
            var manager = root.AddComponent<UIGvGSecondRoundManager>();
            foreach (var panel in new Component[] { manager.MainController, manager.TeamMemberSelectController, manager.PartySelectController })
            {
                panel.gameObject.SetActive(false);
            }
            // The situation prefab with its five icons a side.
            var situation = new GameObject("TacticalSituationPrefab");
            situation.SetActive(false);
            var icons = situation.AddComponent<GvGTacticalSituationPrefabController>();
            icons.PlayerControllers = Enumerable.Range(1, 5).Select(i => new GameObject("Player" + i).AddComponent<GvGPlayerIconPrefabController>()).ToArray();
            icons.EnemyControllers = Enumerable.Range(1, 5).Select(i => new GameObject("Enemy" + i).AddComponent<GvGPlayerIconPrefabController>()).ToArray();
            manager.MainController.TacticalSituationPrefab = situation;
            root.SetActive(true);
            Assert.True(Player.RunUntil(() => manager.IsReady && manager.MainController.gameObject.activeSelf, 10),
                "no finals" + string.Concat(Player.Exceptions.Select(x => "\n" + x)));
            return manager;
        }

        /// <summary>
        /// The other team's member 3003 tapped and its three turn attack confirmed: the battle the
        /// server creates goes on to the battle scene as a finals battle. The own team's member
        /// cannot be attacked: nothing is asked.
        /// </summary>
        [Theory]
        [InlineData(88, true)]
        [InlineData(77, false)]
        public void AnAttackOnTheOtherTeamIsConfirmedAndCreatesTheFinalsBattle(long targetTeamId, bool attacks)
        {
            var manager = OpenSecondRound();
            var dto = manager.ApiController.SecondRoundDto;
            Assert.Equal(3, dto.DataRivision);
            Assert.Equal("聖戦 本戦 水の聖域", GlobalNavigatorSettings.Instance.PageTitle);

            // The player icon's tap.
            var target = dto.TargetTeamGvGDto.UserGvGDtos.Single();
            target.TeamId = targetTeamId;
            manager.SelectedUserGvGDto = target;
            manager.SelectedBattleMemberDto = dto.TargetSecondBattleMemberDtos.Single();
            manager.FooterController.Target3TurnButton.onClick.Invoke();
            Player.Step();

            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.Equal(attacks, notice.gameObject.activeSelf && notice.TitleText.text == "攻撃確認");
            if (!attacks) return;
            Assert.Contains("<color=yellow>3 TURN</color>", notice.DetailText.text);
            notice.OkButton.onClick.Invoke();
            notice.OnHideEnd();

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("PreBattleScene"), 10), "no battle" + string.Concat(Player.Exceptions.Select(x => "\n" + x)));
            Assert.Equal(new[] { "/api/GvGSecondRoundBattleApi/Create 200" }, Requests("/api/GvGSecondRoundBattleApi/Create"));
            Assert.True(BattleDataHolder.Instance.IsGvGSecond);
            Assert.Equal(6160, BattleDataHolder.Instance.BattleId);
            Assert.Empty(Player.Exceptions);
        }
    }
}
