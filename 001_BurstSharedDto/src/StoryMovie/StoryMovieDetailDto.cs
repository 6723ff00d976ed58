/*
 * Describes one story movie within a version: its version and detail IDs, stage and area, title,
 * and unlock condition. It also holds whether it can be played, whether the user has already
 * watched it, and its file name.
 */
namespace Burst.Shared.Dto.StoryMovie
{
    public class StoryMovieDetailDto
    {
        public int VersionId { get; set; } //ストーリー動画バージョンID
        public int DetailId { get; set; } //ストーリー動画詳細ID
        public int StageId { get; set; } //ステージID
        public int AreaId { get; set; } //エリアマスターID
        public string Title { get; set; } //タイトル
        public string Condition { get; set; } //開放条件
        public bool CanPlay { get; set; } //ストーリー動画を見れるかどうか
        public bool IsRead { get; set; } //ストーリー動画をすでに見たか（ユーザー取得時のみ使用する）
        public string FileName { get; set; } //ストーリー動画ファイル名 マスターから取得する
    }
}
