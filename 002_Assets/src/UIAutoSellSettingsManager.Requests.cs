/*
 * Loads the auto-sell settings when the screen starts, and on the button press sends the flags of
 * the enabled toggles back to the server.
 */
using System;
using System.Linq;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.AutoSell;
using UniRx;

public partial class UIAutoSellSettingsManager
{
    private void Start()
    {
        // One toggle per flag, なし excepted.
        _autoSellFlags = Enum.GetValues(typeof(AutoSellFlags)).Cast<AutoSellFlags>()
            .Where(x => x != AutoSellFlags.なし)
            .ToArray();

        Button.OnClickResistOverlapAction(Set);

        RequestApi();
    }

    /// <summary>
    /// 現在の設定を取得する
    /// </summary>
    private void RequestApi()
    {
        ObservableAPI.GetApiAsync<AutoSellSettingsDto>("api/AutoSellApi/Get")
            .Subscribe(OnSuccess, OnFailRequest)
            .AddTo(this);
    }

    /// <summary>
    /// トグルの状態を設定として送信する
    /// </summary>
    private void Set()
    {
        // The flags of enabled toggles are OR-ed onto なし, so two enabled toggles send both flags
        // combined and none enabled sends なし alone.
        var parameter = new AutoSellSettingsDto
        {
            AutoSellFlags = _controllerList.Where(x => x.IsEnabled)
                .Aggregate(AutoSellFlags.なし, (flags, x) => flags | x.AutoSellFlag)
        };

        // Both requests' subscriptions end with this component.
        ObservableAPI.PostApiAsync("api/AutoSellApi/Update", parameter)
            .Subscribe(OnCompleteUpdate, OnFailUpdate)
            .AddTo(this);
    }
}
