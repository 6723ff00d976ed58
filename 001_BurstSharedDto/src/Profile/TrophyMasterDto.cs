using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Profile
{
    /// <summary>
    /// トロフィー情報Dto
    /// </summary>
    public class TrophyMasterDto
    {
        //トロフィーID（画面初期表示用）
        public int Id { get; set; }
        //トロフィーカテゴリー
        public TrophyCategory TrophyCategory { get; set; }
        //トロフィーのグレード
        public TrophyGrade TrophyGrade { get; set; }
        //イベント名
        public string Title { get; set; }
        //イベント詳細
        public string Description { get; set; }
        //報酬装備カテゴリ
        public EquipCategory EquipCategory { get; set; }
        //報酬装備ID
        public int EquipId { get; set; }
        //装備名（ユーザー用の付与名はユーザー側での付与とする）
        public string ItemName { get; set; }
        //装備所持数
        public int Num { get; set; }
    }
}
