/*
 * Fills the status panel for one character: icon, element, name, HP, buffed attack and defense,
 * burst, skill, the passive slots and abnormal-state icons. Given null, it resets everything
 * instead. AnimationStart and AnimationEnd clear and set isReady, and
 * UIStateButtonController.OnClick ignores clicks while it is false. The icon lookup object is
 * created once through BattleActivator and then cached.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using System;
using System.Linq;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;
using UnityEngine.UI;

public class UIStateViewController : MonoBehaviour
{
    public Animator SelfAnimator;

    /// <summary>
    /// キャラチップ画像 参照
    /// </summary>
    public Image CharacterImage;

    /// <summary>
    /// 属性画像 参照
    /// </summary>
    public ElementIcon StatusCharaElementImage;

    /// <summary>
    /// ステータス状態アイコン
    /// </summary>
    public UIStatusHealthController StatusHealthController;

    /// <summary>
    /// キャラ名 参照
    /// </summary>
    public Text StatusCharaName;

    /// <summary>
    /// HP_テキスト 参照
    /// </summary>
    public Text StatusCharaHitPoint;

    /// <summary>
    /// 攻撃力_防御力 参照
    /// </summary>
    public Text StatusCharaAtkDef;

    /// <summary>
    /// バースト名 参照
    /// </summary>
    public Text StatusBurstName;

    /// <summary>
    /// バーストターン数 参照
    /// </summary>
    public Text StatusBurstCastTurn;

    /// <summary>
    /// スキル名 参照
    /// </summary>
    public Text StatusSkillName;

    /// <summary>
    /// スキルターン数
    /// </summary>
    public Text StatusSkillCastTurn;

    /// <summary>
    /// パッシブスキル名
    /// </summary>
    public Text[] StatusPassiveName = new Text[2];

    private UIStateViewMotion _uiStateViewMotion;
    /// <summary>
    /// Created on first access through the battle manager's activator and reused afterwards.
    /// </summary>
    private UIStateViewMotion UIStateViewMotion
    {
        get
        {
            return _uiStateViewMotion ?? (_uiStateViewMotion = (UIStateViewMotion)SingletonMonoBehaviour<BattleManager>.Instance.BattleActivator.CreateInstance(BattleActivator.InstanceType.UIStateViewMotion));
        }
    }

    /// <summary>
    /// AnimationのEvent上での管理フラグ
    /// <para>これが true でなければキャラクター状態のカーソルは走らない</para>
    /// </summary>
    public bool isReady { get; set; }

    /// <summary>
    /// ステータスオブジェクトにキャラステータスを反映
    /// </summary>
    /// <param name="chara"> 対象キャラクター </param>
    public void SetCharacterStatus(Character chara, bool isPlayer = true)
    {
        if (chara == null)
        {
            InitCharacterStatus();
            return;
        }
        Sprite icon;
        // The result is ignored; whatever the out parameter holds is assigned, even on failure.
        if (!UIStateViewMotion.TryGetIconAsset(chara, out icon))
        {
        }

        CharacterImage.sprite = icon;
        CharacterImage.enabled = true;
        StatusCharaElementImage.ChangeElementIcon(chara.ElementType);
        StatusCharaName.text = chara.CharacterName;
        StatusCharaHitPoint.text = string.Format("HP：<color=yellow>{0}</color>/{1}", chara.HitPoint, chara.MaxHitPoint.Get());

        // 攻守バフ値を画面で算出して出す
        var atkBuffed = (int)Math.Round((chara.AttackPower.Get() * chara.AttackPowerBuff), MidpointRounding.AwayFromZero);
        var defBuffed = (int)Math.Round((chara.Defense.Get() * chara.DefenseBuff), MidpointRounding.AwayFromZero);
        StatusCharaAtkDef.text = string.Format("攻撃力：<color=yellow>{0}</color>  防御力：<color=yellow>{1}</color>", atkBuffed, defBuffed);

        // Both the burst attack and its motion must exist; otherwise the slot shows a dash and
        // 発動不可.
        if (chara.CharacterController.BurstAttack != null && chara.CharacterController.BurstAttack.BurstAttackMotion != null)
        {
            StatusBurstName.text = chara.CharacterController.BurstAttack.BurstAttackMotion.Name;

            // Players see the gauge recovery and cast turn from the character's burst motion;
            // enemies see the remaining turns from the controller's live CastTurn value.
            if (isPlayer)
            {
                StatusBurstCastTurn.text = string.Format("ゲージ回復<color=yellow>{0}%</color>  CT：<color=yellow>{1}</color>",
                                                                chara.BurstAttackMotion.AdditionalBurstGauge,
                                                                chara.BurstAttackMotion.CastTurn);
            }
            else
            {
                StatusBurstCastTurn.text = string.Format("発動まで：<color=yellow>{0} TURN</color>", chara.CharacterController.BurstAttack.CastTurn.Value);
            }
        }
        else
        {
            StatusBurstName.text = "－";
            StatusBurstCastTurn.text = "発動不可";
        }

        if (chara.CharacterController.Skill != null)
        {
            StatusSkillName.text = chara.CharacterController.Skill.SkillMaster.Name;
            StatusSkillCastTurn.text = string.Format("発動可能まで：<color=yellow>{0} TURN</color>", chara.CharacterController.Skill.CastTurn.Value);
        }
        else
        {
            StatusSkillName.text = "－";
            StatusSkillCastTurn.text = "発動不可";
        }

        //パッシブスキル二つ分Text参照に格納していく
        if (chara.PassiveSkillMasters != null && chara.PassiveSkillMasters.Any())
        {
            // Each text slot gets its numbered passive name, or a dash when the character has
            // fewer passives; e.g., one passive across two slots gives 1：name and 2：－.
            for (var i = 0; i < StatusPassiveName.Count(); i++)
            {
                StatusPassiveName[i].text = chara.PassiveSkillMasters.Count() <= i
                                              ? string.Format("{0}：－", (i + 1))
                                              : string.Format("{0}：{1}", (i + 1), chara.PassiveSkillMasters[i].Name);
            }
        }
        else
        {
            for (var i = 0; i < StatusPassiveName.Count(); i++)
            {
                StatusPassiveName[i].text = string.Format("{0}：－", (i + 1));
            }
        }
        // The abnormal-state icons are refreshed last, from the character's current states.
        StatusHealthController.SetStateIcon(chara.GetAbnormalStates());
    }

    /// <summary>
    /// ステータスオブジェクトを初期状態に戻す
    /// </summary>
    private void InitCharacterStatus()
    {
        // If no CharacterLoader instance exists, the reset is skipped and the previous contents
        // stay on screen.
        if (!SingletonMonoBehaviour<CharacterLoader>.Exists)
        {
            return;
        }

        Sprite icon;
        // Icon id 0 is the placeholder; the result is ignored.
        if (!SingletonMonoBehaviour<CharacterLoader>.Instance.TryGetIconAsset(0, out icon))
        {
        }
        CharacterImage.sprite = icon;
        CharacterImage.enabled = true;

        StatusCharaElementImage.ChangeNone();
        StatusCharaName.text = string.Empty;
        StatusCharaHitPoint.text = "HP：";
        StatusCharaAtkDef.text = "攻撃力：           防御力：";
        StatusBurstName.text = "－";
        StatusBurstCastTurn.text = "発動不可";
        StatusSkillName.text = "－";
        StatusSkillCastTurn.text = "発動不可";
        for (var i = 0; i < StatusPassiveName.Count(); i++)
        {
            StatusPassiveName[i].text = string.Format("{0}：－", (i + 1));
        }
        // An empty array hides every abnormal-state image.
        StatusHealthController.SetStateIcon(new BattleConstBase.CharacterAbnormalState[0]);
    }

    /// <summary>
    /// Animation 開始時用。 非準備
    /// </summary>
    public void AnimationStart()
    {
        // Called from animation events: the start event blocks slot clicks until the end event
        // sets the flag again.
        isReady = false;
    }

    /// <summary>
    /// Animation 終了時用。 準備完了
    /// </summary>
    public void AnimationEnd()
    {
        isReady = true;
    }
}
