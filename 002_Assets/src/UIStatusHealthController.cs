/*
 * Shows abnormal-state icons: SetStateIcon hides every image, then enables one image per state in
 * order, loading each sprite from Resources by the state's id.
 */
using Assets.Scripts.Core;
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;
using UnityEngine.UI;

public class UIStatusHealthController : MonoBehaviour
{
    /// <summary>
    /// ステータスに表示するすべての状態アイコン相当の画像
    /// </summary>
    public List<Image> StateImages;

    /// <summary>
    /// ステータス状態アイコンのセッター
    /// <para>ステータス状態アイコンの変更条約はすべてここを参照し実施すること</para>
    /// </summary>
    public void SetStateIcon(BattleConstBase.CharacterAbnormalState[] paramStates)
    {
        // 一度無効化してから有効なものだけ有効化
        StateImages.ForEach(DisabledStateImage);
        // The i-th state goes into the i-th image; e.g., two states fill images 0 and 1 and leave
        // the rest hidden. The array must not have more entries than StateImages.
        for (var i = 0; i < paramStates.Count(); i++)
        {
            EnabledStateImage(StateImages[i], paramStates[i]);
        }
    }

    /// <summary>
    /// 状態画像の無効化
    /// </summary>
    private void DisabledStateImage(Image image)
    {
        image.enabled = false;
    }

    /// <summary>
    /// 状態画像の有効化
    /// </summary>
    private void EnabledStateImage(Image image, BattleConstBase.CharacterAbnormalState stateId)
    {
        image.sprite = Resources.Load<Sprite>(ResourcePath.AbnormalStateIcon((long)stateId));
        image.enabled = true;
    }
}
