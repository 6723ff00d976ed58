/*
 * Shows a sanctuary's proof ticket. The name is built from the sanctuary type, and the image loads
 * asynchronously while the loading images are shown.
 */
using Assets.Scripts.AssetBundles;
using UniRx;
using static Burst.Shared.Common.AppCode;

public partial class GvGQuestTicketPrerfabController
{
    /// <summary>
    /// 聖域の証の画像と名前を表示する
    /// </summary>
    private void SetQuestTicketImage(GvGSanctuaryType sanctuaryType, int questTicketId)
    {
        TicketNameText.text = $"{sanctuaryType}の証";

        LoadingImages.SetActive(true);
        AssetBundlePath.GetQuestTicketObservable(questTicketId, out _assetBundleStruct)
            .Subscribe(x =>
            {
                LoadingImages.SetActive(false);
                // The loading images are hidden before this check, so they are cleared even if the
                // ticket image has been destroyed.
                if (!TicketImage) return;
                TicketImage.sprite = x;
            }, ex => { })
            .AddTo(this);
    }
}
