using System.Linq;
using Burst.Shared.Dto.StoryMovie;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.Tutorial
{
    public class StoryMovieTests : TutorialHost
    {
        /// <summary>
        /// The story movies are listed one page a version, each page listing that version's
        /// movies; the page shown names its version in the navigator's subtitle.
        /// </summary>
        [Fact]
        public void StoryMoviesAreListedByVersionAndTheSubtitleNamesTheShownVersion()
        {
            BeginOnTutorialData();
            var screen = new GameObject("StoryMovie").AddComponent<StoryMovieController>();

            Assert.True(Player.RunUntil(() => screen.MovieListScrollViewController.ContentCount == 2, 10), "no movie list");
            Assert.Equal("第一章 旅立ち", GlobalNavigatorController.Instance.SubTitleText.text);
            var movies = Object.FindObjectsOfType<MoviePrefabController>().Select(x => x.DetailDto).ToArray();
            Assert.Equal(new[] { "はじまり", "出会い", "決戦前夜" }, movies.Select(x => x.Title).OrderBy(x => x));
            Assert.Single(Requests("/api/StoryMovieApi/Get"));
        }

        /// <summary>
        /// Playing a movie not seen yet tells the server it was seen (after the data warning is
        /// accepted); a movie already seen plays without asking the server.
        /// </summary>
        [Theory]
        [InlineData(false, 1)]
        [InlineData(true, 0)]
        public void PlayingAMovieMarksItReadOnceAfterTheWarning(bool isRead, int reads)
        {
            BeginOnTutorialData();
            var screen = new GameObject("StoryMovie").AddComponent<StoryMovieController>();
            var movie = new GameObject("Movie").AddComponent<MoviePrefabController>();
            movie.Set(new StoryMovieDetailDto { VersionId = 1, DetailId = 1, Title = "はじまり", CanPlay = true, IsRead = isRead, FileName = "op1" });

            screen.PlayFullScreenMovie(movie);
            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 5), "no warning");
            Assert.Equal("再生前のご注意", notice.TitleText.text);
            Assert.Empty(Requests("/api/StoryMovieApi/Read"));
            notice.OkButton.onClick.Invoke();
            notice.OnHideEnd();

            Assert.True(Player.RunUntil(() => !GlobalNavigatorController.Instance.IsLoading && Requests("/api/StoryMovieApi/Read").Length == reads && movie.DetailDto.IsRead, 10), "not played");
            Assert.Equal(reads, Requests("/api/StoryMovieApi/Read").Length);
        }
    }
}
