/*
 * Identifies one story movie by its version ID and its detail ID.
 */
namespace Burst.Shared.Dto.StoryMovie
{
    public class StoryMovieReadParameter
    {
        public int VersionId { get; set; } //ストーリー動画バージョンID
        public int DetailId { get; set; } //ストーリー動画詳細ID
    }
}
