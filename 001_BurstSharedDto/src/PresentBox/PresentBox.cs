/*
 * Carries the present-box request parameters, the result of receiving presents, and one present's
 * details. The two TokenProperties methods turn their object's data into a flat object array in a
 * fixed order. They sort nested collections first, so the same contents give the same sequence
 * whatever order the arrays arrive in. The ToString methods render the values as labelled text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Configuration;
using Burst.Shared.Dto.User;
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.PresentBox
{
    /// <summary>
    /// プレゼント取得パラメータ
    /// </summary>
    public class PresentListParameter : IPostParameter
    {
        /// <summary>
        /// プレゼント受取済みか
        /// </summary>
        public bool IsReceived { get; set; }

        /// <summary>
        /// 取得済みプレゼント一覧の中の最小プレゼントID
        /// </summary>
        public long? MinDisplayedId { get; set; }

        /// <summary>
        /// Renders both fields on one line, separated by a space; a null MinDisplayedId prints as
        /// an empty value, e.g. "IsReceived:True MinDisplayId:".
        /// </summary>
        public override string ToString()
        {
            return string.Join(
                " ",
                string.Format("IsReceived:{0}", this.IsReceived),
                string.Format("MinDisplayId:{0}", this.MinDisplayedId));
        }

        /// <summary>
        /// Always returns exactly two elements, IsReceived then MinDisplayedId; a null id is kept
        /// as a null element, so neither value ever changes position.
        /// </summary>
        public object[] TokenProperties()
        {
            return new object[] { this.IsReceived, this.MinDisplayedId };
        }
    }

    /// <summary>
    /// プレゼント取得結果
    /// </summary>
    public class PresentReceiveResultDto : IApiResultDto
    {
        /// <summary>
        /// ユーザー情報
        /// </summary>
        public UserInfoDto UserInfo { get; set; }

        /// <summary>
        /// カード情報
        /// </summary>
        public UserEquipCharacterDto[] UserEquipCharacters { get; set; }

        /// <summary>
        /// 追加メッセージ
        /// </summary>
        public string AdditionalMessage { get; set; }

        /// <summary>
        /// 受け取ったプレゼント数
        /// </summary>
        public int ReceivedCount { get; set; }

        /// <summary>
        /// 受け取ったプレゼントIDs
        /// </summary>
        public long[] ReceivedPresentIds { get; set; }

        /// <summary>
        /// ReceivedCount always comes first. The other sections follow only when present, so a null
        /// UserInfo or an empty array shortens the result instead of leaving a placeholder.
        /// AdditionalMessage is not included.
        /// </summary>
        public object[] TokenProperties()
        {
            var props = new List<object> { this.ReceivedCount };

            if (this.UserInfo != null)
            {
                props.AddRange(this.UserInfo.TokenProperties());
            }

            // Characters are sorted by Id before their own token values are concatenated, so
            // characters arriving as Id 7 then Id 3 contribute Id 3's values first.
            if (this.UserEquipCharacters != null && this.UserEquipCharacters.Any())
            {
                props.AddRange(
                    this.UserEquipCharacters.OrderBy(x => x.Id).SelectMany(x => x.TokenProperties()).ToArray());
            }

            if (this.ReceivedPresentIds != null && this.ReceivedPresentIds.Any())
            {
                // Cast<object> boxes each long so it can join the object list; ids {30, 10} are
                // appended as 10, 30.
                props.AddRange(
                    this.ReceivedPresentIds.OrderBy(x => x).Cast<object>().ToArray());
            }

            return props.ToArray();
        }
    }

    /// <summary>
    /// プレゼント情報
    /// </summary>
    public class PresentDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// プレゼント内容
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 該当装飾品の装備カテゴリ
        /// </summary>
        public int EquipCategory { get; set; }

        /// <summary>
        /// 該当装飾品のID
        /// </summary>
        public int EquipId { get; set; }

        /// <summary>
        /// プレゼント名称（装飾品の場合は、該当装飾品名）
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 対象数量
        /// </summary>
        public int Num { get; set; }

        /// <summary>
        /// プレゼントを受け取ったか？
        /// </summary>
        public bool IsReceived { get; set; }

        /// <summary>
        /// プレゼントを入手した日時
        /// </summary>
        public DateTime GetDate { get; set; }

        /// <summary>
        /// プレゼントを受け取った日時
        /// </summary>
        public DateTime? ReceivedDate { get; set; }

        /// <summary>
        /// 要素種別
        /// </summary>
        public ElementType? ElementType { get; set; }

        /// <summary>
        /// Produces one line per field between the start and end banners, joined with the platform
        /// newline; a null ReceivedDate or ElementType prints as an empty value.
        /// </summary>
        public override string ToString()
        {
            var list = new List<string>
            {
                "########### PresentDto Start ###########",
                string.Format("Id:{0}", this.Id),
                string.Format("Description:{0}", this.Description),
                string.Format("EquipCategory:{0}", this.EquipCategory),
                string.Format("EquipId:{0}", this.EquipId),
                string.Format("Name:{0}", this.Name),
                string.Format("Num:{0}", this.Num),
                string.Format("IsReceived:{0}", this.IsReceived),
                string.Format("GetDate:{0}", this.GetDate),
                string.Format("ReceivedDate:{0}", this.ReceivedDate),
                string.Format("ElementType:{0}", this.ElementType),
                "########### PresentDto End ###########"
            };

            return string.Join(Environment.NewLine, list);
        }
    }
}
