/*
 * Checks the reward popup of each reward kind. A popup manager is created alone with a scene
 * history object and given a reward of five diamonds. The test then reads its short popup's title,
 * detail, OK text and buttons.
 */
using System;
using Burst.Shared.Dto.Common;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.QuestFriend
{
    /// <summary>The reward popups of the quest result: cleared missions, no-continue clears and bonuses.</summary>
    public class MissionNoticeTests : IDisposable
    {
        /// <summary>
        /// The player state is reset before and after each test, so no object or time carries over.
        /// </summary>
        public MissionNoticeTests() { Player.Reset(); }

        public void Dispose() { Player.Reset(); }

        /// <summary>
        /// Mission and no-continue rewards add their own line before the item; the friend multi
        /// bonus and arena rank show the item alone.
        /// </summary>
        [Theory]
        [InlineData(MissionOverNoticeManager.RewardType.ミッション, "GET!!", "エリアミッションクリア！\nダイヤ x5")]
        [InlineData(MissionOverNoticeManager.RewardType.ノーコン報酬, "ノーコン報酬", "コンティニュー無しでのクリア報酬です。\nダイヤ x5")]
        [InlineData(MissionOverNoticeManager.RewardType.フレンドマルチボーナス, "連携MAX!!", "ダイヤ x5")]
        [InlineData(MissionOverNoticeManager.RewardType.アリーナランク, "GET!!", "ダイヤ x5")]
        public void EachRewardKindHasItsTitleAndTellsTheReward(MissionOverNoticeManager.RewardType rewardType, string title, string detail)
        {
            new GameObject("GlobalSceneHistory").AddComponent<GlobalSceneHistory>();
            var manager = new GameObject("MissionPopUp").AddComponent<MissionOverNoticeManager>();

            manager.Create(rewardType, new ItemDto { EquipCategory = EquipCategory.無料ダイヤ, ItemId = 1, Name = "ダイヤ", ItemNum = 5 });

            var popup = manager.MissionOverNoticeShortController;
            Assert.Equal(title, popup.TitleText.text);
            Assert.Equal(detail.Replace("\n", Environment.NewLine), popup.DetailText.text);
            Assert.Equal("OK", popup.OKButtonText.text);
            Assert.True(popup.OkButton.gameObject.activeSelf);
            Assert.False(popup.CancelButton.gameObject.activeSelf);
        }
    }
}
