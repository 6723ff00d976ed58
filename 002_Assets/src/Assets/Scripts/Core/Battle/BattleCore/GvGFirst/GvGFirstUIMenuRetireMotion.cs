/*
 * Replaces the battle menu's retire and escape buttons with confirmation dialogs for the first GvG
 * round. Retire shows a dialog warning that everything gained during the battle is lost. On OK it
 * posts a retire request that carries the current battle id, and it returns home once that request
 * succeeds. Escape shows a dialog and, on OK, goes straight to LoadHome without any server call.
 * The loading overlay starts before the request and is closed by the stream's completion handler.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.GvG;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstUIMenuRetireMotion : UIMenuRetireMotion
    {
        public override void OnClickRetire()
        {
            NoticeManager.Instance.CreateNoticeShort(
                "リタイア確認",
                string.Join(Environment.NewLine,
                    new[] { "レイドバトルを放棄しホーム画面に戻ります", "<color=red>バトル中に入手したものは全て失われます</color>", Environment.NewLine, "本当によろしいですか？" }),
                "OK", ExecuteRetire,
                "キャンセル", null
            );
        }

        public override void OnClickEscape()
        {
            NoticeManager.Instance.CreateNoticeShort(
                "一時中断",
                string.Join(
                    Environment.NewLine, 
                    new[] { 
                        "バトルを一時中断し、", 
                        "ホーム画面へ戻ります。", 
                        string.Empty, 
                        "よろしいですか？" 
                    }
                ),
                "OK", LoadHome,
                "キャンセル", null
            );
        }


        public void ExecuteRetire()
        {
            GlobalNavigatorController.Instance.StartLoading(false);

            var url = "api/GvGFirstRoundBattleApi/Retire";

            var parameter = new RetireGvGFirstRoundBattleParameter();
            parameter.FirstBattleId = BattleDataHolder.Instance.BattleId;
            
            // Any failure goes to ApiUtil.OnFail with ExecuteRetire as its callback. This includes
            // a wait of more than 10 seconds, which Rx Timeout reports through onError. Rx does
            // not call onCompleted after an error, so EndLoading does not run on that path.
            ObservableAPI.PostApiAsync(url, parameter)
                .Timeout(TimeSpan.FromSeconds(10))
                .Subscribe(
                    _ =>
                    {
                        LoadHome();
                    },
                    ex =>
                    {
                        ApiUtil.OnFail(ex, ExecuteRetire);
                    },
                    GlobalNavigatorController.Instance.EndLoading);
        }
    }
}
