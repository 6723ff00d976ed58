using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.TeamBoxGacha;
using Burst.Shared.Dto.User;

namespace Burst.Shared.Dto.Gacha
{
    /// <summary>
    /// ガチャ実行の返り値
    /// </summary>
    public class GachaResultDto : IApiResultDto
    {
        /// <summary>
        /// 実行したガチャのマスターDto
        /// </summary>
        public GachaMasterDto GachaMaster { get; set; }

        /// <summary>
        /// 実行したガチャの種別
        /// </summary>
        public GachaType GachaType { get; set; }

        /// <summary>
        /// ガチャの結果報酬アイテム一覧（いわゆるガチャリザルト）
        /// </summary>
        public GachaGetItemDto[] GetItems { get; set; }

        /// <summary>
        /// ガチャ実行後のユーザー情報
        /// </summary>
        public UserInfoDto UserInfo { get; set; }

        /// <summary>
        /// ガチャで獲得したユーザーキャラクター
        /// </summary>
        public UserEquipCharacterDto[] GetUserEquipCharacters { get; set; }

        /// <summary>
        /// チームボックスガチャ結果
        /// </summary>
        public TeamBoxGachaDto TeamBoxGachaDto { get; set; }

        /// <summary>
        /// ポップアップメッセージ
        /// </summary>
        public string PopupMessage { get; set; }

        /// <summary>
        /// レビュー推奨を表示できるか
        /// </summary>
        public bool CanDisplayRecommendReview { get; set; }

        /// <summary>
        /// 自動売却結果
        /// </summary>
        /// <remarks>
        /// 自動売却フラグが都度変更可能なので、AutoSellを実行した時の
        /// 自動売却処理の結果を格納する
        /// </remarks>
        public AutoSellResultDto AutoSellResult { get; set; }

        /// <summary>
        /// AccessTokenに使用するプロパティを格納した配列
        /// </summary>
        public object[] TokenProperties()
        {
            // Token values come from the user info and the gained characters only. GachaMaster,
            // GetItems and the team box result do not contribute.
            var properties = new List<object>()
            {
            };
            if (UserInfo != null)
                properties.Add(UserInfo.TokenProperties());
            // Characters are sorted by Id before flattening, so the token does not depend on the
            // order the array arrives in. A null or empty array adds nothing.
            if (GetUserEquipCharacters != null && GetUserEquipCharacters.Any())
                properties
                    .AddRange(GetUserEquipCharacters
                                  .OrderBy(x => x.Id)
                                  .SelectMany(x => x.TokenProperties()));

            // The result is empty when neither source is present.
            return properties.ToArray();
        }
    }

    /// <summary>
    /// ガチャ結果として付与するアイテム
    /// </summary>
    public class GachaGetItemDto
    {
        /// <summary>
        /// アイテム名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 装備カテゴリコード
        /// </summary>
        public EquipCategory EquipCategory { get; set; }

        /// <summary>
        /// id
        /// </summary>
        public int EquipId { get; set; }

        /// <summary>
        /// 獲得数
        /// </summary>
        public int Num { get; set; }

        /// <summary>
        /// キャラクター属性
        /// </summary>
        public ElementType ElementType { get; set; }

        /// <summary>
        /// 新規取得フラグ
        /// </summary>
        public bool IsNewGet { get; set; }

        /// <summary>
        /// レアリティ
        /// </summary>
        public Rarity Rarity { get; set; }

        /// <summary>
        /// カバーアイテム種別
        /// </summary>
        public CoverItemType CoverItemType { get; set; }

        /// <summary>
        /// 演出ID
        /// </summary>
        public GachaEffectId EffectId { get; set; }

        /// <summary>
        /// 獲得したユーザーのキャラクターID
        /// </summary>
        public long? UserEquipCharacterId { get; set; }
    }
}
