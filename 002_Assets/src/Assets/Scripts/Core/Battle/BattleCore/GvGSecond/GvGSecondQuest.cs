/*
 * Second-round GvG quest rules: no AP or ticket is used at loading or on a judged battle, and the
 * round's own BGM plays. When the end-of-quest animation finishes, it makes sure the current
 * turn's result has been sent, then builds the result parameter and hands it to
 * OnLoadGvGSecondResult. OnSuccessResult handles the server reply in one of two ways. On an error
 * it shows a dialog leading back to the GvG top scene. Otherwise it stores the reply in a new
 * holder object and loads PreBattleScene.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.GvG;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGSecond
{
    /// <summary>
    /// 聖戦　リトライ、クエストで使用するクエストのデータを保持するクラス
    /// </summary>
    public partial class GvGSecondQuest : Quest
    {
        public override bool ShouldUseApOrTicketByJudgedBattle
        {
            get { return false; }
        }

        public override void PlayBgm()
        {
            BgmController.Play(BGM.聖戦RTB, 3f, 0f, 0f);
        }

        public override bool ShouldUseApOrTicketByStartLoading
        {
            get { return false; }
        }

        /// <summary>
        /// クエスト終了時の演出が終わってから行う処理
        /// </summary>
        public override void OnAnimationEnd()
        {
            var loadResult = new Action(() =>
            {
                var parameter = CreateGvGSecondResultParameter();
                
                OnLoadGvGSecondResult(parameter);
            });

            // If the current turn's result was already sent, the load runs now. Otherwise
            // loadResult is passed to SendTurnResult as its callback instead of being called here.
            if (BattleManager.Turn.IsSendTurnResult(BattleManager.Turn.Count.Value))
            {
                loadResult();
                return;
            }

            BattleManager.Turn.SendTurnResult(loadResult, false);
        }

        public override GvGSecondRoundBattleResultParameter CreateGvGSecondResultParameter()
        {
            var battleDataHolder = SingletonMonoBehaviour<BattleDataHolder>.Instance;

            // The max combo count is attached as Everyplay metadata only while a recording is in
            // progress.
            if (Everyplay.IsRecording())
            {
                Everyplay.SetMetadata("max_combo_count", BattleManager.Combo.MaxCount);
            }

            // Both summaries are keyed by DeckPosition, so two characters sharing a position would
            // make ToDictionary throw ArgumentException. Every entry, enemy ones included, takes
            // Uid from the local UserInfo, and IsDied is the inverse of IsAlive.
            var parameter = new GvGSecondRoundBattleResultParameter
            {
                GvGId = battleDataHolder.BattleApiModel.GvGSecondApiModel.GvGId,
                TargetUid = battleDataHolder.BattleApiModel.GvGSecondApiModel.TargetUid,
                TimeStamp = BattleManager.Turn.GetGvGSecondTimeStamp(),
                PlayerDamagePointSummaries = BattleManager.Players.ToDictionary(x => x.Character.DeckPosition, y => new DamagePointSummaryDto {
                    Character = new Burst.Shared.Dto.Common.ItemDto {
                        Uid         = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid,
                        EquipCategory = EquipCategory.キャラクター,
                        ElementType = y.Character.ElementType,
                        ItemId      = y.Character.CharacterId,
                        Name        = y.Character.CharacterName
                    },
                    IsDied              = !y.Character.IsAlive.Value,
                    TotalDamagePoint    = y.Character.TotalAddDamagePoint
                }),
                EnemyDamagePointSummaries = BattleManager.Enemies.ToDictionary(x => x.Character.DeckPosition, y => new DamagePointSummaryDto {
                    Character = new Burst.Shared.Dto.Common.ItemDto {
                        Uid         = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid,
                        EquipCategory = EquipCategory.キャラクター,
                        ElementType = y.Character.ElementType,
                        ItemId      = y.Character.CharacterId,
                        Name        = y.Character.CharacterName
                    },
                    IsDied              = !y.Character.IsAlive.Value,
                    TotalDamagePoint    = y.Character.TotalAddDamagePoint
                })
            };

            return parameter;
        }

        private void OnSuccessResult(Burst.Shared.Dto.GvG.GvGSecondRoundBattleResultDto apiResult)
        {
            // Any error code other than なし stops here. The dialog's single button loads
            // GvGTopScene and switches to the home BGM, and no result data is stored.
            if (apiResult.ErrorCode != BattleApiErrorCode.なし)
            {
                NoticeManager.Instance.CreateNotice(
                    "エラー",
                    apiResult.ErrorMessage,
                    string.Format("聖戦{0}TOPへ", Environment.NewLine),
                    () =>
                    {
                        GlobalNavigatorController.Instance.LoadScene("GvGTopScene", 0.2f);
                        BgmController.Play(BGM.聖戦ホームテーマ, 0.0f, 0.0f, 0.0f);
                    },
                    string.Empty,
                    null
                );
                return;
            }

            // The reply is stored on a GvGSecondRoundResultDataHolder component of a new
            // GameObject before PreBattleScene is loaded.
            var holderObject = new GameObject { name = "GvGSecondRoundResultDataHolder" };
            var dataHolder = holderObject.AddComponent<GvGSecondRoundResultDataHolder>();
            dataHolder.SetData(apiResult);

            GlobalNavigatorController.Instance.LoadScene("PreBattleScene", 0.2f);
        }
    }
}
