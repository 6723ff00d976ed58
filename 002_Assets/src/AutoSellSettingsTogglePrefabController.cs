/*
 * Auto-sell settings element for one AutoSellFlags value. Set supplies the flag and its starting
 * state. Start polls each frame until the flag differs from なし, then builds the toggles from
 * IsEnabled. A user change is kept in IsEnabled.
 */
using System.Collections;
using static Burst.Shared.Common.AppCode;
using Assets.Scripts.Core;

/// <summary>
/// 一括自動売却の設定要素のプレハブコントローラー
/// </summary>
public class AutoSellSettingsTogglePrefabController : AbstractSettingsTogglePrefabController
{
    public bool IsEnabled { get; private set; }

    public AutoSellFlags AutoSellFlag;

    private IEnumerator Start()
    {
        // 初期化が完了するまで待つ
        while (AutoSellFlag == AutoSellFlags.なし)
        {
            yield return null;
        }

        yield return StartCoroutine(Initialize(IsEnabled));
    }

    protected override void ChangeEnabled(bool isEnabled)
    {
        IsEnabled = isEnabled;
    }

    public void Set(AutoSellFlags autoSellFlag, bool isEnabled)
    {
        AutoSellFlag = autoSellFlag;
        IsEnabled = isEnabled;
        // An unnamed flag leaves this element deactivated.
        SetCategoryName(ClientConst.AutoSellNames, autoSellFlag);
    }
}
