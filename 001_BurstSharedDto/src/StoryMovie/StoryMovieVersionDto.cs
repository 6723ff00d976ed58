/*
 * Groups a story movie version's ID and name with the detail entries of the movies in that
 * version.
 */
namespace Burst.Shared.Dto.StoryMovie
{
    public class StoryMovieVersionDto
    {
        public int Id { get; set; } //ストーリー動画バージョンID
        public string Name { get; set; } //ストーリー動画バージョン名
        public StoryMovieDetailDto[] MovieDetails { get; set; } //ストーリー動画の詳細情報
    }
}
