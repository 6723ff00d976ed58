/*
 * Requests the GvG top data and passes it to OnLoadTop, or passes the error to OnFail.
 */
using Burst.Shared.Dto.GvG;
using UniRx;

public partial class GvGTopApiController
{
    /// <summary>
    /// GVGトップ 取得処理
    /// </summary>
    public void OnLoad()
    {
        ObservableAPI.GetApiAsync<GvGTopDto>("api/GvGTopApi/GetTop")
            .Subscribe(OnLoadTop, OnFail);
    }
}
