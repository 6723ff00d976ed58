/*
 * Drives the raid ranking order panel. It always reports itself as active. Initialize shows the
 * panel, builds its order UI, then sends this player's starting total attack point over the raid
 * Photon events. Ranking entries for other users are built from the current room's player list.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Raid;

namespace Assets.Scripts.Core.Battle.BattleCore.Raid
{
    public class RaidUIRaidOrderMotion : UIRaidOrderMotion
    {
        public RaidUIRaidOrderMotion(UIRaidOrderController controller)
            : base(controller)
        {
        }


        /// <summary>
        /// Fixed to true, whatever the panel's state.
        /// </summary>
        public override bool IsActivating => true;

        /// <summary>
        /// 初期化メソッド
        /// </summary>
        public override void Initialize()
        {
            // The panel is activated before its order UI is built.
            Controller.gameObject.SetActive(true);

            // After building, the initial point is looked up by this player's uid. First throws
            // InvalidOperationException if the ranking holder has no entry for that uid.
            CreateUiOrder();

            // ここで自分の初期pointを送信しておく
            SingletonMonoBehaviour<RaidBattlePhotonManager>.Instance.Events.SendPlayerAttackPoint(
                SingletonMonoBehaviour<BattleDataHolder>.Instance.Uid,
                SingletonMonoBehaviour<RaidRankingDataHolder>.Instance.RankingMemberDtos
                    .First(x => x.JoinUid == SingletonMonoBehaviour<BattleDataHolder>.Instance.Uid).TotalAttackPoint);
        }

        /// <summary>
        /// プレイヤーの攻撃データを元に、ランキングデータを作成するメソッドnullで帰ってきた場合、エラー処理を呼び出し元で実行する
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="nowTotalPoint"></param>
        /// <returns></returns>
        protected override RaidAttackPointRankingDto CreateRankingMember(int userId, int nowTotalPoint)
        {
            // Matches on Uid. Any userId not in the room's player list ends up with a null result.
            var roomUser = SingletonMonoBehaviour<RaidBattlePhotonManager>.Instance.Room.GetPlayerList()
                .FirstOrDefault(x => x.Uid == userId);
            if (roomUser == null)
            {
                return null;
            }

            // Rank and name come from the room entry. The leader character carries only its master
            // id, and every other master field is left at its default.
            var rankingDto = new RaidAttackPointRankingDto
            {
                JoinUid = roomUser.Uid,
                NickName = roomUser.UserName,
                Rank = roomUser.Rank,
                TotalAttackPoint = nowTotalPoint,
                LeaderCharacter = new UserEquipCharacterDto
                {
                    CharacterMasterDto = new CharacterMasterDto { Id = roomUser.LeaderCharacterId }
                }
            };

            return rankingDto;
        }
    }
}
