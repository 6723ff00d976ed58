/*
 * Drives the arena result screen as a singleton. The damage summary's next button gives the point
 * gauge its starting rank and the points gained. It then swaps the summary panel for the gauge
 * panel through GlobalNavigatorController, with a callback that starts ShowArenaPointGaugePanel.
 * On destroy, the screen queues the home scene as the return target and removes the result data
 * holder.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Burst.Shared.Dto.Arena;
using UnityEngine;
using UnityEngine.UI;

public partial class ArenaResultManager : SingletonMonoBehaviour<ArenaResultManager>
{
    public Text SubTitleText;
    public Sprite Win;
    public Sprite Lose;
    public Image StatusImage;

    public ArenaResultDamageSummaryController ArenaResultDamageSummary;
    public ArenaResultArenaPointGaugeController ArenaResultArenaPointGauge;

    public MissionOverNoticeManager RewardPopUp;

    private ArenaResultDto _arenaResultDto;
    private readonly System.Collections.Generic.List<SystemSE> _systemSePrepareList = new System.Collections.Generic.List<SystemSE>()
    {
        SystemSE.ゲージ
    };

    public void OnClickDamageSummaryNextButton()
    {
        // The gauge receives its data before the panel switch, so it already has the rank and
        // points when the callback starts showing it.
        ArenaResultArenaPointGauge.SetPreparedData(_arenaResultDto.BeforeArenaRank, _arenaResultDto.RawAddArenaPoint);

        // パネル
        StartCoroutine(Assets.Scripts.Components.Common.SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(new[] { ArenaResultDamageSummary.gameObject },
            new[] { ArenaResultArenaPointGauge.gameObject }, string.Empty, string.Empty, null, null, null,
            () => { StartCoroutine(ShowArenaPointGaugePanel()); }));
    }

    public void OnDestroy()
    {
        // バトルの戻り先はホーム
        GlobalSceneHistory.AddHistory("HomeScene");

        // The holder is destroyed together with this screen so its result data does not carry over
        // past this scene.
        if(ArenaResultDataHolder.Instance != null)
        {
            Destroy(ArenaResultDataHolder.Instance.gameObject);
        }

        //ホームBGM再生
        if(BgmController.Instance)
        {
            BgmController.Play(BGM.ホームテーマ);
        }

        // Asset unloading runs after the holder is destroyed, so anything that only the holder
        // referenced can also be freed.
        Resources.UnloadUnusedAssets();

        // This method hides the base OnDestroy, so the base class's cleanup runs only through this
        // explicit call.
        base.OnDestroy();
    }
}
