/*
 * Shows a character's weapon type and the hit count of its first, second and third attacks, read
 * from its attack motion masters. For each attack number the first master with that AttackCount
 * supplies HitCount, and a missing entry shows ClientConst.NoDataString.
 */
using Burst.Shared.Dto.Character;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Core;

/// <summary>
/// 武器種と攻撃の狙われ方を表示する
/// </summary>
public class CharacterAttackMotionController : MonoBehaviour
{
    /// <summary>
    /// テキスト：武器タイプ
    /// </summary>
    public Text AttackType;

    /// <summary>
    /// テキスト：一回目の攻撃当たり回数
    /// </summary>
    public Text AttackFirstText;

    /// <summary>
    /// テキスト：二回目の攻撃当たり回数
    /// </summary>
    public Text AttackSecondText;

    /// <summary>
    /// テキスト：三回目の攻撃当たり回数
    /// </summary>
    public Text AttackThirdText;

    /// <summary>
    /// 設定
    /// </summary>
    /// <param name="characterMaster">キャラクターマスター</param>
    public void Set(CharacterMasterDto characterMaster)
    {
        var characterAttackMotionMasters = characterMaster.AttackMotionMasters;

        // Casting to the enum and concatenating prints the enum member name, or the plain number
        // when the value has no member.
        AttackType.text = "武器種：" + ((Burst.Shared.Common.AppCode.WeaponType)characterMaster.WeaponType);

        // When the list is null the three hit texts are not touched and keep whatever they showed
        // before.
        if (characterAttackMotionMasters != null)
        {
            // If several masters share an AttackCount, only the first is shown.
            var firstAttack = characterAttackMotionMasters.FirstOrDefault(x => x.AttackCount == 1);
            AttackFirstText.text = firstAttack != null ? firstAttack.HitCount.ToString() : ClientConst.NoDataString;
            var secondAttack = characterAttackMotionMasters.FirstOrDefault(x => x.AttackCount == 2);
            AttackSecondText.text = secondAttack != null ? secondAttack.HitCount.ToString() : ClientConst.NoDataString;
            var thirdAttack = characterAttackMotionMasters.FirstOrDefault(x => x.AttackCount == 3);
            AttackThirdText.text = thirdAttack != null ? thirdAttack.HitCount.ToString() : ClientConst.NoDataString;
        }
    }
}
