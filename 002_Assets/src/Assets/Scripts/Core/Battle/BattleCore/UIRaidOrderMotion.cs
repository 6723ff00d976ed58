/*
 * Maintains the in-battle raid ranking panel, built from members held in the RaidRankingDataHolder
 * singleton. In this class IsActivating is always false, so SetData and CreateUiOrder return at
 * once and Initialize hides the panel. SetData puts the player's latest point total into the
 * holder's members. CreateUiOrder sorts those members by points, fills one prefab row per rank,
 * hides unused rows and pins the player to the fifth row when ranked lower than fifth.
 */
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.Raid;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>
    /// バトル中のUI初期化・演出機能
    /// </summary>
    public partial class UIRaidOrderMotion
    {
        protected readonly UIRaidOrderController Controller;
        /// <summary>
        /// Row controllers, taken from the controller once. Index i shows rank i+1.
        /// </summary>
        public readonly List<UIRaidOrderPrefabController> PrefabControllers;

        // 有効状態かどうか
        public virtual bool IsActivating
        {
            // Gate for both data methods. It is false here.
            get { return false; }
        }

        public UIRaidOrderMotion(UIRaidOrderController controller)
        {
            Controller = controller;
            PrefabControllers = Controller.PrefabControllers;
        }

        // 初期化
        public virtual void Initialize()
        {
            Controller.gameObject.SetActive(false);
        }

        // 現在のランキングに自身が含まれているか調べる。
        // 含まれていた場合は、 nowTotalPointでランキング順位を更新。
        // 含まれていない場合は ランキング順位11位以下扱いで自身をランキングの最終バッチに入れる。
        public void SetData(int userId, int nowTotalPoint)
        {
            // 有効でないならreturn
            if (!IsActivating)
            {
                return;
            }

            // Copied into a list so a new member can be appended.
            var players = Assets.Scripts.Components.Common.SingletonMonoBehaviour<RaidRankingDataHolder>.Instance.RankingMemberDtos.ToList();
            var findResult = players.FirstOrDefault(x => x.JoinUid == userId);
            // An existing entry is changed in place, and the array is not written back.
            if (findResult != null)
            {
                // ランキングが含まれていた場合はポイント更新
                findResult.TotalAttackPoint = nowTotalPoint;
            }
            else
            {
                var createResult = CreateRankingMember(userId, nowTotalPoint);
                if (createResult == null)
                {
                    // If no member can be created, the holder is left unchanged.
                    return;
                }

                // ランキングが含まれていない場合ランキング11位以下扱いで自身を追加
                players.Add(createResult);

                // Only the add path replaces the holder's array, now with the new member at the
                // end.
                Assets.Scripts.Components.Common.SingletonMonoBehaviour<RaidRankingDataHolder>.Instance.RankingMemberDtos = players.ToArray();
            }
        }

        // 順番付け
        public void CreateUiOrder()
        {
            // 順番付け対象のListを仮作成(ポイント順にする)
            if (!IsActivating || !Assets.Scripts.Components.Common.SingletonMonoBehaviour<RaidRankingDataHolder>.Exists || Assets.Scripts.Components.Common.SingletonMonoBehaviour<RaidRankingDataHolder>.Instance.RankingMemberDtos == null)
            {
                // Also returns if the holder singleton does not exist or has no member array yet.
                return;
            }

            // レファレンスのみ生成しているため変わらない。(並び順が変わるのを防ぐためメモ化)
            var rankingMemberDtos = Assets.Scripts.Components.Common.SingletonMonoBehaviour<RaidRankingDataHolder>.Instance.RankingMemberDtos;

            // detailedRankingMemberDtos = Listを降順で置き換え(pointごとにソートされているListに変換)
            var detailedRankingMemberDtos = rankingMemberDtos
                .OrderByDescending(x => x.TotalAttackPoint)
                .ToArray();

            // 自分のuidを取得
            var myUid = Assets.Scripts.Components.Common.SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid;

            // detailedRankingMemberDtos を情報に直して表示処理を行う(表示が5位までしかない場合を考え条件分岐を行っている)
            for (var i = 0; i < PrefabControllers.Count; i++)
            {
                // Rows follow descending points. OrderByDescending is stable, so equal points keep
                // the holder's order. Rows with no matching member are hidden.
                if (i < detailedRankingMemberDtos.Count())
                {
                    // 条件を満たす分のプレハブのみアクティブ状態に。(11位以下では表示しない)
                    PrefabControllers[i].gameObject.SetActive(true);

                    // The player's own row uses SetDataMine so it is drawn as their entry.
                    if (detailedRankingMemberDtos[i].JoinUid == myUid)
                    {
                        PrefabControllers[i].SetDataMine(
                            detailedRankingMemberDtos[i].NickName,
                            detailedRankingMemberDtos[i].TotalAttackPoint,
                            i + 1
                        );
                    }
                    else
                    {
                        PrefabControllers[i].SetData(
                            detailedRankingMemberDtos[i].NickName,
                            detailedRankingMemberDtos[i].TotalAttackPoint,
                            i + 1
                        );
                    }
                }
                else
                {
                    // 条件を満たさない場合、プレハブを非表示にする
                    PrefabControllers[i].gameObject.SetActive(false);
                }
            }

            // 自分の順位を取得
            var joinUids = detailedRankingMemberDtos.Select(x => x.JoinUid).ToArray();
            // IndexOf gives -1 when the player is not among the members, which skips the pinning
            // below.
            var myOrder = System.Array.IndexOf(joinUids, myUid);

            // 表示枠外ならば最下段に表示
            if (myOrder > 4)
            {
                // Overwrites the fifth row with the player's true rank. For example, a player at
                // index 7 appears in that row as rank 8, replacing whoever was fifth.
                PrefabControllers[4].SetDataMine(
                    detailedRankingMemberDtos[myOrder].NickName,
                    detailedRankingMemberDtos[myOrder].TotalAttackPoint,
                    myOrder + 1
                );
            }
        }
    }
}
