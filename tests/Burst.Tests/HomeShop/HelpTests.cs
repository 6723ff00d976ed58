/*
 * Tests the help screen. OpenHelp signs in, sets how the screen was reached, and loads HelpScene
 * through the navigator with a back action that loads ContactScene. It then adds the help manager
 * and waits until its two categories are listed. One test taps a category and checks its topics.
 * The other arrives as if from Contact's FAQ button and checks both the FAQ topics and the way
 * back.
 */
using System;
using System.Linq;
using Assets.Scripts.Core;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.HomeShop
{
    public class HelpTests : IDisposable
    {
        public void Dispose()
        {
            HomeShopHost.End();
        }

        private static UIHelpManager OpenHelp(TransitionFromContact transition)
        {
            HomeShopHost.StartSignedIn(new UserInfoDto { Uid = 9 });
            // Set before the load so the help screen finds it on setup; the FAQ test later sees it
            // put back to None.
            GlobalObject.Instance.TransitionFromContact = transition;
            // The back action given here is what the header's back button runs on this scene, so
            // pressing back returns to Contact.
            GlobalNavigatorController.Instance.LoadScene("HelpScene", 0f, () => GlobalNavigatorController.Instance.LoadScene("ContactScene"));
            Assert.True(Player.RunUntil(() => HomeShopHost.LoadedScene == "HelpScene", 10), "no load of HelpScene");
            var help = new GameObject("UIHelpManager").AddComponent<UIHelpManager>();
            // This part's data holds two categories, so a count of two means the category list has
            // been built.
            Assert.True(Player.RunUntil(() => help.CategoryUIScrollViewController.ContentCount == 2, 10), "no categories");
            return help;
        }

        /// <summary>A category opens its topics, the first category in the yellow of the FAQ.</summary>
        [Fact]
        public void CategoryOpensItsTopics()
        {
            var help = OpenHelp(TransitionFromContact.None);
            var categories = UnityEngine.Object.FindObjectsOfType<UIHelpCategoryPrefabController>();
            // ClientConst.CommonYellowColor32 is a Color32, so it is cast to Color to compare with
            // the text's colour.
            Assert.Equal((Color)ClientConst.CommonYellowColor32, categories.Single(x => x.CategoryText.text == "よくある質問").CategoryText.color);
            Player.Step();

            categories.Single(x => x.CategoryText.text == "バトル").Button.onClick.Invoke();

            Assert.True(Player.RunUntil(() => help.SubCategoryUIScrollViewController.ContentCount == 2, 10), "no topics");
            // FindObjectsOfType returns objects in no fixed order, so the names are sorted before
            // they are compared.
            Assert.Equal(new[] { "スキル", "バースト" }, UnityEngine.Object.FindObjectsOfType<UIHelpSubCategoryPrefabController>().Select(x => x.CategoryText.text).OrderBy(x => x));
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// Arriving by Contact's FAQ button opens the FAQ topics at once, and their back button
        /// returns to Contact.
        /// </summary>
        [Fact]
        public void FaqFromContactOpensTheFaqTopicsAndBackReturnsThere()
        {
            var help = OpenHelp(TransitionFromContact.Faq);

            // Only the FAQ category's topics are listed, one of them, without any category being
            // tapped.
            Assert.True(Player.RunUntil(() => help.SubCategoryUIScrollViewController.ContentCount == 1, 10), "no FAQ topics");
            Assert.Equal(TransitionFromContact.None, GlobalObject.Instance.TransitionFromContact);
            HomeShopHost.Wait(0.5);
            GlobalNavigatorController.Instance.BackButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => HomeShopHost.LoadedScene == "ContactScene", 10), "no return to Contact");
        }
    }
}
