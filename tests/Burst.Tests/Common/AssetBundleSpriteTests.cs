/*
 * Starts the program up to its top scene through CommonHost.Begin, then checks asset-bundle-backed
 * images, buttons and the asset cache. Each test steps the Player until a load finishes, then
 * checks the sprites that were set, the bundles AssetBundleManager still holds and the server
 * requests that were recorded. Each recorded request reads "path status", so counting the requests
 * for a bundle's path shows whether it was fetched once, fetched again or never fetched.
 */
using System.Linq;
using Assets.Scripts.AssetBundles;
using UniRx;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Burst.Tests.Common
{
    public class AssetBundleSpriteTests : CommonHost
    {
        [Fact]
        public void SpriteImageShowsTheBundlesSpriteAndLetsTheBundleGoWithIt()
        {
            Begin();
            // The Image checked below is read from the same object and never added here, so the
            // test relies on the sprite image bringing its own Image.
            var icon = new GameObject("icon").AddComponent<AssetBundleSpriteImage>();
            icon.AssetBundlePath = "common/items";
            icon.AssetName = "DiamondNoFrame";
            var image = icon.GetComponent<Image>();

            // RunUntil gives up at its limit of 10, and the message names which wait failed.
            Assert.True(Player.RunUntil(() => icon.IsDone, 10), "no sprite");

            Assert.Equal("DiamondNoFrame", image.sprite.name);
            Assert.True(image.enabled);
            // Exactly one request, answered 200, under the Android platform folder: the bundle is
            // fetched once for one image.
            Assert.Equal(new[] { "/assetbundles/Android/common/items 200" }, Requests("/assetbundles/Android/common/items"));
            string error;
            // The bundle stays loaded while the image that uses it is alive.
            Assert.NotNull(AssetBundleManager.GetLoadedAssetBundle("common/items", out error));

            // Destroy takes effect on the next frame, so one Player.Step must run before the
            // bundle can be seen released.
            Object.Destroy(icon.gameObject);
            Player.Step();

            Assert.Null(AssetBundleManager.GetLoadedAssetBundle("common/items", out error));
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>A bundle the server lacks is asked for again every five seconds; the image stays hidden.</summary>
        [Fact]
        public void SpriteImageOfAMissingBundleStaysHiddenAndRetries()
        {
            Begin();
            var icon = new GameObject("icon").AddComponent<AssetBundleSpriteImage>();
            icon.AssetBundlePath = "common/missing";
            icon.AssetName = "Missing";
            // A faster clock lets retries spaced five seconds apart fit inside the wait limit.
            Player.ClockRate = 20;

            // Three requests are the first try plus at least two retries.
            Assert.True(Player.RunUntil(() => Requests("/assetbundles/Android/common/missing").Length >= 3, 10), "no retries");

            Assert.All(Requests("/assetbundles/Android/common/missing"), x => Assert.EndsWith(" 404", x));
            Assert.False(icon.IsDone);
            Assert.False(icon.GetComponent<Image>().enabled);
        }

        [Fact]
        public void SpriteImageWithoutAPathHidesItsImageAndLoadsNothing()
        {
            Begin();
            var icon = new GameObject("icon").AddComponent<AssetBundleSpriteImage>();
            icon.AssetBundlePath = "";
            // Five steps give the component time to start and react to the empty path.
            for (var i = 0; i < 5; i++) Player.Step();

            Assert.False(icon.GetComponent<Image>().enabled);
            Assert.False(icon.IsDone);
            // Requests matches the exact path followed by a space, so this checks that nothing
            // went to the bare platform folder that an empty bundle path would form.
            Assert.Empty(Requests("/assetbundles/Android/"));
        }

        [Fact]
        public void ButtonImageTakesEachStatesSpriteAndASecondButtonReusesThem()
        {
            Begin();
            // Builds a button with a sprite name for each of the four states, all from one bundle.
            AssetBundleBtnImage MakeButton()
            {
                var b = new GameObject("button").AddComponent<AssetBundleBtnImage>();
                // Button.image is set explicitly; without it there is no graphic for the default
                // sprite to land on.
                b.GetComponent<Button>().image = b.gameObject.AddComponent<Image>(); // the button's own graphic, as in a scene
                b.AssetBundlePath = "ui/buttons";
                b.DefaultAssetName = "Ok";
                b.HighlightedAssetName = "OkLight";
                b.PressedAssetName = "OkPressed";
                b.DisabledAssetName = "OkGray";
                return b;
            }
            var first = MakeButton();
            Assert.True(Player.RunUntil(() => first.IsDone, 10), "no sprites");
            // The second button is made only after the first is done, so its load can find the
            // bundle or sprites already there.
            var second = MakeButton();
            Assert.True(Player.RunUntil(() => second.IsDone, 10), "no sprites for the second button");

            foreach (var button in new[] { first, second }.Select(x => x.GetComponent<Button>()))
            {
                Assert.Equal("Ok", button.image.sprite.name);
                Assert.Equal("OkLight", button.spriteState.highlightedSprite.name);
                Assert.Equal("OkPressed", button.spriteState.pressedSprite.name);
                Assert.Equal("OkGray", button.spriteState.disabledSprite.name);
            }
            // One request in all: the second button never fetched the bundle again.
            Assert.Single(Requests("/assetbundles/Android/ui/buttons"));
        }

        /// <summary>
        /// A cached asset is answered without the bundle; each cleanup takes one point off its score
        /// of two, so the second cleanup drops it and the next load takes a new one from the bundle.
        /// </summary>
        [Fact]
        public void AssetCacheAnswersFromTheCacheUntilTwoCleanupsDropTheAsset()
        {
            Begin();
            // The cache is static, so it is emptied first to keep earlier tests' entries from
            // answering these loads.
            AssetCache.Clear();
            Sprite Load()
            {
                Sprite sprite = null;
                // The sprite arrives through the subscription, and the wait below runs until it
                // comes.
                AssetCache.LoadAsync<Sprite>("cache/icons", "Gold").Subscribe(x => sprite = x);
                Assert.True(Player.RunUntil(() => sprite != null, 10), "no sprite");
                return sprite;
            }

            var first = Load();
            var cached = Load();
            // One call to GaverageCollect, as the method is named, takes a point off the score,
            // leaving one of two.
            AssetCache.GaverageCollect();
            var afterOneCleanup = Load();
            AssetCache.GaverageCollect();
            var afterTwoCleanups = Load();

            Assert.Same(first, cached);
            Assert.Same(first, afterOneCleanup);
            // After the second cleanup, the load returns a new object with the same name.
            Assert.NotSame(first, afterTwoCleanups);
            Assert.Equal("Gold", afterTwoCleanups.name);
            // The bundle was still fetched only once, even for the load after both cleanups.
            Assert.Single(Requests("/assetbundles/Android/cache/icons"));
            // Emptied again so the next test starts with no cached Gold sprite.
            AssetCache.Clear();
        }
    }
}
