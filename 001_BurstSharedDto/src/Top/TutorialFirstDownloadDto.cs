/*
 * Holds the asset bundle masters and tutorial tips masters sent for the tutorial's first download,
 * and prints both lists as text through ToString.
 */
using System;
using System.Linq;

namespace Burst.Shared.Dto.Top
{
    /// <summary>
    /// チュートリアルファーストダウンロードDTO
    /// </summary>
    public class TutorialFirstDownloadDto
    {
        /// <summary>
        /// アセットバンドルマスタ配列Dtoクラス
        /// </summary>
        public AssetBundleMasterDto[] AssetBundleMasters { get; set; }

        /// <summary>
        /// チュートリアルチップスマスタ配列Dtoクラス
        /// </summary>
        public TutorialTipsMasterDto[] TutorialTipsMasters { get; set; }

        public override string ToString()
        {
            // Each element gets its own [AssetBundleMasters] or [TutorialTipsMasters] label
            // followed by its ToString, with a blank line between elements, so the same label also
            // appears once more as the section header below; a null array prints as an empty
            // section.
            var assetBundles = AssetBundleMasters == null ? string.Empty :
                string.Join(Environment.NewLine + Environment.NewLine, AssetBundleMasters.Select(x => $"[AssetBundleMasters]{Environment.NewLine + x.ToString()}").ToArray());

            var tips = TutorialTipsMasters == null ? string.Empty :
                string.Join(Environment.NewLine + Environment.NewLine, TutorialTipsMasters.Select(x => $"[TutorialTipsMasters]{Environment.NewLine + x.ToString()}").ToArray());

            return string.Join(
                Environment.NewLine,
                $"########### {nameof(TutorialFirstDownloadDto)} Start ###########",
                $"[AssetBundleMasters]{Environment.NewLine + assetBundles}",
                $"[TutorialTipsMasters]{Environment.NewLine + tips}",
                $"########### {nameof(TutorialFirstDownloadDto)} End ###########"
                );
        }
    }
}
