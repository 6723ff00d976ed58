using Burst.Shared.Dto.Top;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.Tutorial
{
    public class TipsTests : TutorialHost
    {
        /// <summary>
        /// A tip of the first download shows the image its master names and its description; the
        /// description panel stays hidden for a tip without one.
        /// </summary>
        [Theory]
        [InlineData("クエストは最大5人でプレイする事もできます", true)]
        [InlineData("", false)]
        public void ATipShowsItsImageAndItsDescriptionWhenItHasOne(string description, bool panel)
        {
            BeginOnTutorialData();
            var tip = new GameObject("Tips").AddComponent<TutorialTipsPrefabController>();

            tip.Set(new TutorialTipsMasterDto { AssetBundlePath = "tips/1", AssetBundleName = "tips1", Description = description });

            Assert.Equal(description, tip.Description.text);
            Assert.Equal(panel, tip.DescriptionPanel.activeSelf);
            Assert.True(Player.RunUntil(() => tip.TipsImage.enabled && tip.TipsImage.sprite != null, 10), "no tip image");
            Assert.False(tip.LoadingImageSetterParent.activeSelf);
            Assert.Equal("tips1", tip.TipsImage.sprite.name);
            Assert.Single(Requests("/assetbundles/Android/tips/1"));
        }
    }
}
