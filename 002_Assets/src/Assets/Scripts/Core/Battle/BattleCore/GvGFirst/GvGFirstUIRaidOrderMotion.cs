/*
 * Drives the raid-style damage ranking panel for the first GvG round, and the panel always reports
 * itself active. Initialize shows the panel, builds its entries, then broadcasts the local
 * player's starting total attack point over the Photon room events. Entries for players are built
 * from the room's player list rather than from a server ranking DTO.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Raid;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstUIRaidOrderMotion : UIRaidOrderMotion
    {
        public GvGFirstUIRaidOrderMotion(UIRaidOrderController controller) : base(controller)
        {

        }

        public override bool IsActivating
        {
            get { return true; }
        }

        public override void Initialize()
        {
            Controller.gameObject.SetActive(true);
            // CreateUiOrder runs before the broadcast. The First call that follows throws
            // InvalidOperationException if no ranking member has the local Uid.
            CreateUiOrder();
            
            //ランキングで持っているDtoでは累計ダメージを取ることができないので、
            //バトルデータ側のバトル開始時のダメージをだけ送信しておくことにした。
            SingletonMonoBehaviour<GvGFirstRoundPhotonManager>.Instance.Events.SendPlayerAttackPoint(
                SingletonMonoBehaviour<BattleDataHolder>.Instance.Uid, SingletonMonoBehaviour<RaidRankingDataHolder>.Instance.RankingMemberDtos.First(x => x.JoinUid == SingletonMonoBehaviour<BattleDataHolder>.Instance.Uid).TotalAttackPoint);
        }
        /// <summary>
        /// Returns null when userId is not in the room's player list. Otherwise it returns a DTO
        /// whose leader character carries only its master id; for example, nowTotalPoint 5000
        /// becomes TotalAttackPoint 5000.
        /// </summary>
        protected override RaidAttackPointRankingDto CreateRankingMember(int userId, int nowTotalPoint)
        {
            var user = SingletonMonoBehaviour<GvGFirstRoundPhotonManager>.Instance.Room.GetPlayerList()
                .FirstOrDefault(x => x.Uid == userId);
            if (user == null) return null;
            return new RaidAttackPointRankingDto
            {
                JoinUid = user.Uid,
                NickName = user.UserName,
                Rank = user.Rank,
                TotalAttackPoint = nowTotalPoint,
                LeaderCharacter = new Burst.Shared.Dto.Character.UserEquipCharacterDto()
                {
                    CharacterMasterDto = new Burst.Shared.Dto.Character.CharacterMasterDto()
                    {
                        Id = user.LeaderCharacterId
                    }
                }
            };
        }
    }
}
