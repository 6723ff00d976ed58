/*
 * Feeds custom-scheme links to OpenUrlReceiver from HomeScene. It checks which links load
 * FriendSearchScene and which leave the link's path and query in GlobalObject's static fields.
 * Open builds the scene, sets the launched URL and runs the handler coroutine, and Dispose clears
 * those statics.
 */
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Common
{
    public class OpenUrlReceiverTests : CommonHost
    {
        /// <summary>
        /// These fields are static and would otherwise carry one case's link into the next.
        /// </summary>
        public override void Dispose()
        {
            CustomUrlSchemeAndroid.LaunchedUrl = null;
            GlobalObject.IsOpenedFromCustomUrl = false;
            base.Dispose();
        }

        /// <summary>
        /// Steps once so HomeScene is loaded before the link arrives. The wait for
        /// FriendSearchScene is not asserted, so for links that go nowhere it simply runs out its
        /// limit of 2.
        /// </summary>
        private OpenUrlReceiver Open(string url, TutorialState tutorial = TutorialState.End)
        {
            Begin();
            GlobalObject.Instance.TutorialUser = new TutorialUserDto { TutorialStatus = tutorial };
            Application.LoadLevel("HomeScene");
            Player.Step();
            CustomUrlSchemeAndroid.LaunchedUrl = url;
            var receiver = new GameObject("OpenUrlReceiver").AddComponent<OpenUrlReceiver>();
            receiver.StartCoroutine(receiver.HandleOpenUrl(url));
            Player.RunUntil(() => Player.SceneLoads.Contains("FriendSearchScene"), 2);
            return receiver;
        }

        /// <summary>A friend-search link opens the friend search with the link's path and query.</summary>
        [Fact]
        public void FriendSearchLinkOpensTheFriendSearchWithItsPathAndQuery()
        {
            // Query parts split at the first '=', so code gets "a=b"; "flag" has no '=' and is
            // left out of the dictionary.
            Open("standin://friend-search/invite?uid=1001&code=a=b&flag");

            Assert.Contains("FriendSearchScene", Player.SceneLoads);
            Assert.True(GlobalObject.IsOpenedFromCustomUrl);
            Assert.Equal("/invite", GlobalObject.OpenedFromCustomUrlPath);
            Assert.Equal(new Dictionary<string, string> { { "uid", "1001" }, { "code", "a=b" } }, GlobalObject.OpenedFromCustomUrlQuery);
        }

        /// <summary>Another app's scheme, another host, or a player still in the tutorial go nowhere.</summary>
        [Theory]
        [InlineData("other://friend-search/invite?uid=1", TutorialState.End)]
        [InlineData("standin://gacha/top", TutorialState.End)]
        [InlineData("standin://friend-search/invite?uid=1", TutorialState.Gacha)]
        public void OtherLinksGoNowhere(string url, TutorialState tutorial)
        {
            Open(url, tutorial);

            Assert.DoesNotContain("FriendSearchScene", Player.SceneLoads);
            Assert.False(GlobalObject.IsOpenedFromCustomUrl);
        }
    }
}
