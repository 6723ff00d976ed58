/*
 * Holds one tutorial tip, an asset bundle path and name plus a description, and prints them as
 * labelled lines.
 */
using System;

namespace Burst.Shared.Dto.Top
{
    /// <summary>
    /// チュートリアルチップスマスタDTOクラス
    /// </summary>
    public class TutorialTipsMasterDto
    {
        /// <summary>
        /// アセットバンドルのパス
        /// </summary>
        public string AssetBundlePath { get; set; }

        /// <summary>
        /// アセットバンドルの名称
        /// </summary>
        public string AssetBundleName { get; set; }

        /// <summary>
        /// 説明文
        /// </summary>
        public string Description { get; set; }

        public override string ToString()
        {
            // Labels and banners come from nameof, so renaming a property or the class keeps the
            // printed label in step with its name; null strings print as an empty value after the
            // label.
            return String.Join(
                Environment.NewLine,
                $"########### {nameof(TutorialTipsMasterDto)} Start ###########",
                $"{nameof(AssetBundlePath)}:{AssetBundlePath}",
                $"{nameof(AssetBundleName)}:{AssetBundleName}",
                $"{nameof(Description)}:{Description}",
                $"########### {nameof(TutorialTipsMasterDto)} End ###########"
                );
        }
    }
}
