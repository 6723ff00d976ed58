/*
 * Handles the raid menu's retire and pause buttons. Each button opens a confirmation notice. Its
 * OK callback first counts living enemies and does nothing when none remain. Retire asks the
 * server to end the raid and goes home on success. Pause goes home straight away with no request.
 * The loading overlay is shown before the retire request and ended through the observable's
 * completion callback.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Raid;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Battle.BattleCore.Raid
{
    public class RaidUIMenuRetireMotion : UIMenuRetireMotion
    {
        private Image _retireButtonImage;
        private Image _raidEscapeButtonImage;

        public RaidUIMenuRetireMotion(UIMenuViewController uiMenuViewController)
        {
            // Reads the buttons from the controller at construction, so both buttons must already
            // be assigned or a NullReferenceException is thrown.
            _retireButtonImage = uiMenuViewController.RetireButton.image;
            _raidEscapeButtonImage = uiMenuViewController.RaidEscapeButton.image;
        }

        /// <summary>
        /// リタイア処理
        /// </summary>
        public override void OnClickRetire()
        {
            // リタイア確認表示
            NoticeManager.Instance.CreateNoticeShort("リタイア確認", string.Join(Environment.NewLine,
                "レイドバトルを放棄しホーム画面に戻ります",
                "<color=red>バトル中に入手したものは全て失われます</color>",
                Environment.NewLine, "本当によろしいですか？"),
                "OK", () =>
                {
                    // リタイアの際、全滅していなければ、処理を継続
                    if (BattleManager.Instance.Enemies.Count(y => y.Character.IsAlive.Value) <= 0)
                    {
                        // With zero living enemies the OK button does nothing, so retiring is not
                        // possible once every enemy is down.
                        return;
                    }

                    // リタイア実行
                    ExecuteRetire();
                },
                "キャンセル", null);
        }

        /// <summary>
        /// 一時中断処理
        /// </summary>
        public override void OnClickEscape()
        {
            // 一時中断処理確認表示
            NoticeManager.Instance.CreateNoticeShort("一時中断", string.Join(Environment.NewLine,
                "バトルを一時中断し、",
                "ホーム画面へ戻ります。",
                string.Empty,
                "よろしいですか？"),
                "OK",
                () =>
                {
                    // リタイアの際、全滅していなければ、処理を継続
                    if (BattleManager.Instance.Enemies.Count(y => y.Character.IsAlive.Value) <= 0)
                    {
                        // Uses the same living-enemy check as retire, so pausing is also ignored
                        // once every enemy is down.
                        return;
                    }

                    // 中断実行
                    LoadHome();
                }, "キャンセル", null);
        }

        /// <summary>
        /// リタイヤ処理の実行
        /// </summary>
        public void ExecuteRetire()
        {
            // バトル処理終了～終了演出までの間ローディングを最初出しておく
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);

            // Endpoint path relative to the API base.
            const string url = "api/RaidBattleApi/RaidRetireExecuteResult";
            // The current battle id is sent as the raid id.
            var request = new RetireRaidBattleParameter
            {
                RaidId = SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleId
            };
            // Fails after 10 seconds. Success loads the home screen. An error passes ExecuteRetire
            // itself to ApiUtil.OnFail. EndLoading is the onCompleted handler, and Rx does not
            // call it after an error.
            ObservableAPI.PostApiAsync(url, request)
                .Timeout(TimeSpan.FromSeconds(10))
                .Subscribe(
                    _ =>
                    {
                        // リタイヤ
                        LoadHome();
                    },
                    ex => ApiUtil.OnFail(ex, ExecuteRetire, false, false, null, null),
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading);
        }
    }
}
