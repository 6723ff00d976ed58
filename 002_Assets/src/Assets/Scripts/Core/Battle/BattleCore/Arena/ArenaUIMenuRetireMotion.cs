/*
 * Arena retire menu action: it shows a confirmation notice, and on OK posts a BattleStatus.敗北
 * result with isRetired true, which ArenaQuest answers by loading HomeScene.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Burst.Shared.Dto.Arena;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.Arena
{
    public class ArenaUIMenuRetireMotion : UIMenuRetireMotion
    {
        public override void OnClickRetire()
        {
               // Join puts a newline between each of its three parts, and the middle part is
               // itself a newline, so three line breaks separate the two sentences.
               NoticeManager.Instance.CreateNoticeShort(
                "リタイア確認",
                string.Join(Environment.NewLine, "アリーナを放棄しホーム画面に戻ります", Environment.NewLine, "本当によろしいですか？"),
                "OK", () =>
                {
                    var parameter = SingletonMonoBehaviour<BattleManager>.Instance.Quest
                        .CreateArenaResultParameter(BattleConstBase.BattleStatus.敗北, isRetired: true);
                    SingletonMonoBehaviour<BattleManager>.Instance.Quest.OnLoadArenaResult(parameter);
                },
                "キャンセル");
        }
    }
}
