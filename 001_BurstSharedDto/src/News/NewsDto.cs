/*
 * Holds one news entry for display, with its category, display period, text, image path, layout
 * type, read flag, scene name and platform, and renders all of them as a readable multi-line block
 * through ToString.
 */
using static Burst.Shared.Common.AppCode;
using System;
using System.Linq;

namespace Burst.Shared.Dto.News
{
    /// <summary>
    /// お知らせDTO
    /// </summary>
    public class NewsDto
    {

        /// <summary>
        /// お知らせID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// お知らせ区分
        /// </summary>
        public NewsCategory Category { get; set; }

        /// <summary>
        /// 掲載開始日時
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// 掲載終了日時
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 概要
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 本文
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// 画像パス
        /// </summary>
        public string ImagePath { get; set; }

        /// <summary>
        /// 表示形式
        /// </summary>
        public NewsPrefabType PrefabType { get; set; }

        /// <summary>
        /// 既読
        /// </summary>
        public bool IsRead { get; set; }

        /// <summary>
        /// SceneName
        /// </summary>
        public string SceneName { get; set; }

        /// <summary>
        /// プラットフォーム区分
        /// </summary>
        public ClientPlatform Platfrom { get; set; }

        /// <summary>
        /// Each property goes on its own line between a start and an end banner, joined with
        /// Environment.NewLine, so the output always has fourteen lines. A null EndDate, Title or
        /// other null reference prints as an empty value after its label, for example "EndDate:"
        /// with nothing after it, and enum values print through their own ToString.
        /// </summary>
        public override string ToString()
        {
            // StartDate and EndDate are formatted by interpolation with the current culture's
            // default date format, so the same entry can print differently on machines with
            // different culture settings.
            return String.Join(
                Environment.NewLine,
                "########### NewsDto Start ###########",
                $"Id:{Id}",
                $"Category:{Category}",
                $"StartDate:{StartDate}",
                $"EndDate:{EndDate}",
                $"Title:{Title}",
                $"Description:{Description}",
                $"Body:{Body}",
                $"ImagePath:{ImagePath}",
                $"PrefabType:{PrefabType}",
                $"IsRead:{IsRead}",
                $"SceneName:{SceneName}",
                $"Platfrom:{Platfrom}",
                "########### NewsDto End ###########"
                );
        }
    }
}
