/*
 * Overrides the retire button so it shows a short confirmation notice with OK and cancel choices;
 * only choosing OK calls LoadHome to leave the battle.
 */
using System;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGSecond
{
    public class GvGSecondUIMenuRetireMotion : UIMenuRetireMotion
    {
        public GvGSecondUIMenuRetireMotion() : base()
        {
        }

        public override void OnClickRetire()
        {
            NoticeManager.Instance.CreateNoticeShort("リタイア確認", string.Join(Environment.NewLine, "バトルを放棄しホーム画面に戻ります", Environment.NewLine, "本当によろしいですか？"),
                "OK", () =>
                {
                    LoadHome();
                },"キャンセル");
        }
    }
}
