/*
 * Adapts quest handling for multiplayer. AP or ticket use is tied to the judged battle on the host
 * only and never to start loading. The result parameter also carries the room users, and
 * destruction tears down the multiplayer manager and its lobby.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName;
using Burst.Shared.Dto.Quest;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    public class MultiQuest : Quest
    {
        public MultiQuest() { }

        public override bool ShouldUseApOrTicketByJudgedBattle
        {
            get { return SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost; }
        }

        public override bool ShouldUseApOrTicketByStartLoading
        {
            get { return false; }
        }

        /// <summary>
        /// ロード
        /// リザルト処理
        /// </summary>
        public override void OnAnimationEnd()
        {
            // Goes through the overridden CreateQuestResultParameter, so RoomUsers is included.
            // The result is handed to the Quest of the BattleManager singleton rather than to this
            // instance directly.
            var questResult = this.CreateQuestResultParameter();
            SingletonMonoBehaviour<BattleManager>.Instance.Quest.OnLoadResult(questResult);
        }

      
        public override void OnDestroy()
        {
            // マルチルームマネージャのデストロイ
            // GameServerとの接続を閉じる前に開発パネルから
            // ランダムマルチクエストが表示されないように
            // ここで破棄

            if (SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance)
            {
                // The Unity object truth test skips destruction when the lobby or manager is
                // missing or already destroyed. Base cleanup runs afterwards in every case.
                if (SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Lobby)
                {
                    UnityEngine.Object.Destroy(SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Lobby.gameObject);
                }

                UnityEngine.Object.Destroy(SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.gameObject);
            }

            base.OnDestroy();
        }

        /// <summary>
        /// リザルトデータの作成
        /// </summary>
        public override QuestResultParameter CreateQuestResultParameter()
        {
            var param = base.CreateQuestResultParameter();

            param.RoomUsers = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.RoomUsers;

            return param;
        }


    }
}
