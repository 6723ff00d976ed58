/*
 * Drives one deck slot's command button in battle. It turns taps, long presses and drags into
 * normal attacks, burst attacks and guards, and keeps the attack-count sliders, shield, cast-turn
 * label and flick cursors in step with the character's state. A tap goes through OnClick to
 * ExecuteAttack. A hold longer than half a second in the OnPointerDown coroutine shows the flick
 * cursors, and the drag measured between OnBeginDrag and OnEndDrag then picks burst or guard.
 * AttackNum mirrors the controller's remaining attack count and also chooses which slider
 * ExecuteAttack marks as used; turn and state hooks reset shield, sliders and enablement.
 */
using System.Collections;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using CharacterAbnormalState = Burst.Shared.Dto.Battle.Const.BattleConstBase.CharacterAbnormalState;
using PlayerType = Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>
    /// キャラクターコマンドモーション
    /// </summary>
    public class UICommandMotion
    {
        /// <summary>
        /// フリック判定距離
        /// </summary>
        private const float FlickDistance = 120f;

        /// <summary>
        /// Horizontal drag distance, in either direction, that triggers a guard in OnEndDrag. It is
        /// half the vertical burst distance.
        /// </summary>
        private const float ShieldDistance = 60f;

        /// <summary>
        /// ボタン押下最低保持時間
        /// </summary>
        protected const float PointerDownTimeSpan = 0.5f;

        /// <summary>
        /// キャラクター
        /// </summary>
        protected readonly Character Character;

        /// <summary>
        /// キャラクターコントローラー
        /// </summary>
        protected readonly AbstractCharacterController CharacterController;

        /// <summary>
        /// コマンドアニメーション
        /// </summary>
        protected readonly UICommandAnimation UiAnimation;

        /// <summary>
        /// コマンドコントローラー
        /// </summary>
        protected readonly UICommandController CommandController;

        /// <summary>
        /// UIマネージャー
        /// </summary>
        protected readonly UIRootManager UiRootManager;

        /// <summary>
        /// バトルマネージャー
        /// </summary>
        protected readonly BattleManager BattleManager;

        /// <summary>
        /// 残りアタック数
        /// </summary>
        public int AttackNum { get; protected set; }

        /// <summary>
        /// 最大アタック数
        /// </summary>
        public int MaxAttackNum { get; protected set; }

        /// <summary>
        /// タップ状態
        /// </summary>
        protected bool IsPointerDown;

        /// <summary>
        /// タップ経過時間
        /// </summary>
        protected float PointerDownTime;

        /// <summary>
        /// 防御フラグ
        /// </summary>
        public bool IsShield { get; private set; }

        /// <summary>
        /// イベント有効
        /// </summary>
        public bool IsEnabledButtonEvent { get; private set; }

        /// <summary>
        /// Reads the attack counts once from the character controller. Buttons start with events
        /// enabled.
        /// </summary>
        public UICommandMotion(UICommandController commandController, UICommandAnimation uiAnimation)
        {
            CommandController = commandController;
            UiAnimation = uiAnimation;
            UiRootManager = UIRootManager.Instance;
            BattleManager = BattleManager.Instance;
            // An empty deck slot has no character.
            CharacterController = commandController.CharacterController;
            Character = commandController.Character;
            // With an empty slot both counts stay 0, so every slider loop below runs zero times.
            if (CharacterController != null)
            {
                MaxAttackNum = CharacterController.Attack.MaxCount;
                AttackNum = CharacterController.Attack.RestCount.Value;
            }
            IsEnabledButtonEvent = true;
        }

        /// <summary>
        /// キャラクターアイコン取得
        /// </summary>
        /// <returns></returns>
        public virtual Sprite TryGetIconAsset()
        {
            // ゴミデッキのケア
            if(this.CharacterController == null)
            {
                Sprite sp;
                // An empty slot asks the loader for icon id 0. The bool result is discarded, so
                // the caller gets whatever the out parameter holds.
                var _ = CharacterLoader.Instance.TryGetIconAsset(0, out sp);
                return sp;
            }
            else
            {
                Sprite sprite;
                var _ = CharacterLoader.Instance.TryGetIconAsset(this.Character.CharacterId,out sprite);
                return sprite;
            }
        }

        /// <summary>
        /// ボタンイベント有効状態変更
        /// </summary>
        /// <param name="isEnabled"></param>
        public void ChangeEnabledButtonEvent(bool isEnabled)
        {
            // Keeps the flag and the button component in step. OnEndDrag checks the flag, and the
            // button component gates clicks.
            this.IsEnabledButtonEvent = isEnabled;
            this.CommandController.SelfButton.enabled = isEnabled;
        }

        /// <summary>
        /// 選択キャラクター通常攻撃
        /// </summary>
        public virtual void OnClick()
        {
            // Only shield and auto-command are checked here. Alive state, remaining attacks and
            // targets are checked inside ExecuteAttack.
            if (this.IsShield || UiRootManager.AutoCommand.IsActivating.Value)
            {
                return;
            }

            ExecuteAttack();
        }

        /// <summary>
        /// ドラッグ終了
        /// </summary>
        /// <param name="dragDistance"></param>
        public virtual void OnEndDrag(Vector2 dragDistance)
        {
            if (!this.IsEnabledButtonEvent)
            {
                return;
            }

            // The vertical check runs first and wins. For example, a drag of (100, 130) goes to
            // the burst branch, and if burst is refused no guard is tried even though 100 exceeds
            // ShieldDistance.
            if (dragDistance.y >= FlickDistance)
            {
                // フリック判定距離超えた場合
                if (this.Character == null || !this.Character.IsAlive.Value || !CommandController.CanExecuteBurstAttack
                || this.IsShield || UiRootManager.AutoCommand.IsActivating.Value || !UiAnimation.IsNormal)
                {
                    return;
                }

                // The slot is only marked as bursting, and recorded as the burst position, when
                // PrepareExecute accepts.
                if (TryExecuteBurstAttack())
                {
                    CommandController.IsExecutingBurst = true;
                    UiRootManager.BurstAtkPostion = CommandController.DeckPosition;
                }
            }
            else if (dragDistance.x > ShieldDistance || dragDistance.x < -ShieldDistance )
            {
                // A guard is allowed only while the remaining attack count still equals the
                // maximum, i.e. before any normal attack this turn.
                if (this.CharacterController == null || !this.Character.IsAlive.Value
                    || CommandController.AttackMaxCount != CharacterController.Attack.RestCount.Value
                    || UiRootManager.AutoCommand.IsActivating.Value || !UiAnimation.IsNormal)
                {
                    return;
                }

                ExecuteGuard();
            }
        }

        /// <summary>
        /// ボタンタップ終了
        /// </summary>
        public void OnPointerUp()
        {
            // Hides both flick cursors and clears the hold timer. Setting IsPointerDown to false
            // also ends a running OnPointerDown loop on its next frame.
            UiRootManager.BurstFlickCursor.OnDisabledFlick();
            UiRootManager.GuardFlickCursor.OnDisabledFlick();
            IsPointerDown = false;
            PointerDownTime = 0;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Records where the drag began. OnEndDrag subtracts this to get the movement vector.
            _startPos = eventData.position;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Screen-space movement, so positive y means an upward flick.
            var pointerMovement = eventData.position - _startPos;
            OnEndDrag(pointerMovement);
        }


        /// <summary>
        /// Start of the current drag, written by OnBeginDrag and read by
        /// OnEndDrag(PointerEventData).
        /// </summary>
        private Vector2 _startPos;
        /// <summary>
        /// ボタンタップ開始
        /// </summary>
        public virtual IEnumerator OnPointerDown()
        {
            // Coroutine run once per press. It adds frame time each frame until the hold exceeds
            // PointerDownTimeSpan or OnPointerUp clears the flag.
            this.IsPointerDown = true;

            while (IsPointerDown)
            {
                // The timer is reset only by OnPointerUp, not when the hold threshold is crossed.
                this.PointerDownTime += UnityEngine.Time.deltaTime;

                if (this.PointerDownTime > PointerDownTimeSpan)
                {
                    // Stops the loop, so each press shows the cursors at most once.
                    this.IsPointerDown = false;

                    // ボタンタップ判定時間を越えた場合
                    if (BattleManager.BurstAttackState.CanExecute.Value
                    && UiAnimation.IsNormal)
                    {
                        UiRootManager.BurstFlickCursor.OnEnabledFlick(CommandController.DeckPosition);
                    }

                    // The guard cursor uses the same rule as the guard drag: no shield, and no
                    // attack used yet this turn.
                    if (this.CharacterController != null
                    && !this.IsShield
                    && CommandController.AttackMaxCount == CharacterController.Attack.RestCount.Value
                    && UiAnimation.IsNormal)
                    {
                        UiRootManager.GuardFlickCursor.OnEnabledFlick(CommandController.DeckPosition);
                    }

                    yield break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// キャラクター状態初期化
        /// </summary>
        public virtual void InitTurn()
        {
            //コマンド有効・ダメージ停止
            UiAnimation.Normal();

            // A shield lasts one turn, so it is dropped at the start of each turn.
            if (this.IsShield)
            {
                this.CommandController.ShieldGameObject.SetActive(false);
                this.IsShield = false;
            }

            //キャラがいない場合
            if (this.CharacterController == null || this.Character == null)
            {
                CommandController.OnChangeCommandDisabled(false);
            }
            //死亡している場合
            else if (!this.Character.IsAlive.Value)
            {
                CommandController.OnChangeCommandDisabled(false);
                DisableAttackNumParts();
            }
            else
            {
                InitAttackNumParts();
                CommandController.OnChangeCommandEnabled(false);

                //バースト撃てるなら
                if (this.CharacterController.BurstAttack != null && this.CharacterController.BurstAttack.CanExecute)
                {
                    // A burst that can fire hides the cast-turn counter. IsExecutingBurst is left
                    // as it is here.
                    CommandController.CastTurnGameObject.SetActive(false);
                    CommandController.IsCastTime = false;
                }
                else if (Character.HasAbnormalState(CharacterAbnormalState.沈黙) ||
                    Character.HasAbnormalState(CharacterAbnormalState.バースト封印))
                {
                    var silence = Character.GetAbnormalState(CharacterAbnormalState.沈黙);
                    var burstSeal = Character.GetAbnormalState(CharacterAbnormalState.バースト封印);

                    // Both states were reported, but neither could be fetched. The method returns
                    // without touching the label, the counter or IsExecutingBurst.
                    if (silence == null && burstSeal == null)
                    {
                        return;
                    }

                    if (silence != null && burstSeal != null)
                    {
                        // With both states the longer remaining turn count is shown, e.g. silence
                        // 2 and burst seal 5 shows "5"; counts above 100 show an empty label.
                        CommandController.CastTurnLabel.text = silence.Value.EffectTurn <= burstSeal.Value.EffectTurn ?
                            burstSeal.Value.EffectTurn <= 100 ?
                                burstSeal.Value.EffectTurn.ToString() : string.Empty :
                            silence.Value.EffectTurn <= 100 ?
                                silence.Value.EffectTurn.ToString() : string.Empty;
                    }
                    else
                    {
                        // With a single state, that state's remaining turns are shown, using the
                        // same cap of 100.
                        CommandController.CastTurnLabel.text = silence == null ?
                            burstSeal.Value.EffectTurn <= 100 ?
                                burstSeal.Value.EffectTurn.ToString() : string.Empty :
                            silence.Value.EffectTurn <= 100 ?
                                silence.Value.EffectTurn.ToString() : string.Empty;
                    }

                    CommandController.CastTurnGameObject.SetActive(true);
                    // Marks the burst as already in use, so it cannot be triggered while silenced
                    // or sealed.
                    CommandController.IsExecutingBurst = true;
                }
                else
                {
                    // Burst not ready and no sealing state: it is likewise marked as in use for
                    // this turn.
                    CommandController.IsExecutingBurst = true;
                }
            }
        }

        /// <summary>
        /// キャラクター情報初期化
        /// </summary>
        /// <param name="playerType"></param>
        public void InitCommandParts(PlayerType playerType)
        {
            var character = this.Character;

            // キャラ画像の初期化
            CommandController.CharacterImage.sprite = CommandController.CharacterSprite;
            // The character image is re-enabled on every init, even for an empty slot.
            CommandController.CharacterImage.enabled = true;

            //キャラがいない場合
            if (character == null)
            {
                CommandController.ElementImage.ChangeNone();
                // An empty slot shows an empty HP bar with a maximum of 0.
                CommandController.HitPointSlider.maxValue = 0;
                CommandController.HitPointSlider.value = 0;
            }
            else
            {
                CommandController.ElementImage.ChangeElementIcon(character.ElementType);
                CommandController.HitPointSlider.maxValue = character.MaxHitPoint.Get();
                CommandController.HitPointSlider.value = character.HitPoint;
            }
        }

        /// <summary>
        /// アタック数初期化
        /// </summary>
        public void InitAttackNumParts()
        {
            if (this.CharacterController == null)
            {
                return;
            }

            // Syncs the local count with the controller before the sliders are redrawn.
            this.AttackNum = this.CharacterController.Attack.RestCount.Value;

            for (var i = 0; i < this.MaxAttackNum; i++)
            {
                // Only the last RestCount slots are redrawn. For example, with 3 maximum and 1
                // remaining, i=0 (1<3) and i=1 (2<3) are skipped, and only i=2 is filled. Skipped
                // slots keep their current value and color.
                if (this.CharacterController.Attack.RestCount.Value != MaxAttackNum &&
                    this.CharacterController.Attack.RestCount.Value + i < MaxAttackNum)
                {
                    continue;
                }

                var maxMotionTime = this.CharacterController.Attack.AttackMotions[i].MotionTime;

                CommandController.AttackCountSliders[i].gameObject.SetActive(true);
                CommandController.AttackCountSliders[i].maxValue = maxMotionTime;

                // A dead character gets an empty bar instead of a full one.
                CommandController.AttackCountSliders[i].value = !this.Character.IsAlive.Value ? 0 : maxMotionTime;
                CommandController.AttackSliderForeGroundImages[i].color = Color.white;
            }
        }

        /// <summary>
        /// キャラクター死亡時状態
        /// </summary>
        public void Dead()
        {
            // 防御状態の解除
            if (this.IsShield)
            {
                this.CommandController.ShieldGameObject.SetActive(false);
                this.IsShield = false;
            }

            // 死亡の描画
            this.UiAnimation.StateDeadStart();

            // Empties all sliders and syncs AttackNum before the button is disabled.
            this.DisableAttackNumParts();

            this.ChangeCommandDisabled(false);
        }

        /// <summary>
        /// キャラクター蘇生時状態
        /// </summary>
        public void Revive()
        {
            // 防御状態の解除
            if (this.IsShield)
            {
                this.CommandController.ShieldGameObject.SetActive(false);
                this.IsShield = false;
            }

            // 蘇生の描画
            this.UiAnimation.StateDeadEnd();

            // 攻撃開始前であれば
            if (!this.BattleManager.Turn.IsAttackStart)
            {
                // Gauges and commands are restored only if the attack phase of this turn has not
                // started yet.
                this.EnableAttackNumParts();

                this.ChangeCommandEnabled();
            }
        }

        /// <summary>
        /// バースト攻撃開始時アクション
        /// </summary>
        public virtual void BurstAttackStart()
        {
            // バースト攻撃時エフェクトを描画
            CommandController.BurstEffectGameObject.SetActive(true);
            // The effect is shown, then Normal() puts the command animation back to its normal
            // state.
            UiAnimation.BurstEffectStart();

            UiAnimation.Normal();
        }

        /// <summary>
        /// バースト攻撃終了時アクション
        /// </summary>
        public virtual void BurstAttackEnd()
        {
            UiAnimation.BurstEffectEnd();
            CommandController.BurstEffectGameObject.SetActive(false);
            UiRootManager.BurstFlickCursor.OnDisabledFlick();

            //もしターン終了してたらキャラクターだけ切る
            if (AttackNum == 0)
            {
                // When no attacks remain, the button is disabled once the burst effect ends.
                UiAnimation.Disable();
            }
        }

        /// <summary>
        /// 通常攻撃実行
        /// </summary>
        public void ExecuteAttack()
        {
            //攻撃できる状態かの判定
            if (AttackNum == 0 || this.CharacterController == null || !this.Character.IsAlive.Value ||
                this.BattleManager.GetTargetCharacterController(x => x.Character.IsAlive.Value).All(
                        x => x.Character.HasAbnormalState(CharacterAbnormalState.ステルス)))
            {
                return;
            }

            //モーション実行
            if (this.CharacterController.Attack.MotionQueue.Count <= 0)
            {
                return;
            }

            // Only a successful Execute consumes a slot. Slots are used left to right: with 3
            // maximum and 3 remaining, index 0 turns yellow, then AttackNum drops to 2, so the
            // next attack marks index 1.
            if (this.CharacterController.Attack.Execute())
            {
                CommandController.AttackSliderForeGroundImages[MaxAttackNum - AttackNum].color = Color.yellow;
                AttackNum--;
            }
        }

        /// <summary>
        /// 防御実行
        /// </summary>
        public virtual void ExecuteGuard()
        {
            // The log entry and the burst-effect shutdown happen before the guard state is set.
            UiRootManager.BattleLog.CreateLogGuard(this.Character.CharacterName);

            //バースト演出中なら終了
            if (UiAnimation.IsBurstEffect)
                this.BurstAttackEnd();

            //防御をONに
            CharacterController.IsGuard = IsShield = true;

            //防御エフェクト
            CommandController.ShieldGameObject.SetActive(true);

            //防御して態勢を整えるモーション
            CharacterController.CharacterAnimation.Guard();

            // Non-forced, so it disables only if the animation is currently normal.
            ChangeCommandDisabled();

            //ターン終了
            this.BattleManager.Turn.IsShow = false;
            // Guarding ends the player's turn. Revive and paralysis recovery check IsAttackStart
            // and will not re-enable the slot.
            this.BattleManager.Turn.IsAttackStart = true;

            UiRootManager.OnMenuDisable();
        }

        /// <summary>
        /// バーストアタック実行
        /// </summary>
        public virtual bool TryExecuteBurstAttack()
        {
            if (this.CharacterController == null)
            {
                return false;
            }

            // An empty slot returns false, so OnEndDrag never marks it as bursting.
            return CharacterController.BurstAttack.PrepareExecute();
        }

        /// <summary>
        ///
        ///  モーションゲージを減らしていくコルーチン
        ///
        /// </summary>
        /// <returns></returns>
        public IEnumerator DecrementMotionGauge(int attackCount)
        {
            // attackCount is 1-based: attackCount 1 drains slider 0. Each frame subtracts the
            // frame time and clamps at 0. For example, 0.3 with a 0.5 frame becomes 0 and the loop
            // ends.
            while (CommandController.AttackCountSliders[attackCount - 1].value > 0)
            {
                var time = CommandController.AttackCountSliders[attackCount - 1].value - UnityEngine.Time.deltaTime;
                CommandController.AttackCountSliders[attackCount - 1].value = time > 0 ? time : 0;

                yield return null;
            }
        }

        /// <summary>
        /// コマンドボタン有効化
        /// </summary>
        /// <param name="isForced">強制的にアップデートする場合True</param>
        public virtual void ChangeCommandEnabled(bool isForced = false)
        {
            // キャラがいない場合、なにも処理を行わない
            if (this.CharacterController == null ||
                this.IsShield ||
                !this.Character.IsAlive.Value ||
                this.Character.GetAbnormalState(CharacterAbnormalState.麻痺) != null)
            {
                // Shielded, dead, paralyzed or empty slots are never re-enabled, even when forced.
                return;
            }

            if (isForced)
            {
                this.UiAnimation.CommandEnable();

                return;
            }

            // The non-forced path does nothing if the button is already in its normal state.
            if (this.UiAnimation.IsNormal)
            {
                return;
            }

            this.UiAnimation.CommandEnable();
        }

        /// <summary>
        /// コマンドボタン無効化
        /// </summary>
        /// <param name="isForced">強制的にアップデートする場合True</param>
        public virtual void ChangeCommandDisabled(bool isForced = false)
        {
            // The non-forced path disables only from the normal state. Both paths then hide the
            // flick cursors.
            if (isForced)
            {
                UiAnimation.CommandDisable();
            }
            else
            {
                if (!UiAnimation.IsNormal)
                {
                    return;
                }

                UiAnimation.CommandDisable();
            }

            // UIの変更に対するケアでフリック演出の非表示を行う
            UiRootManager.BurstFlickCursor.OnDisabledFlick();
            UiRootManager.GuardFlickCursor.OnDisabledFlick();
        }

        /// <summary>
        /// アタック数の有効化
        /// </summary>
        public void EnableAttackNumParts()
        {
            if (this.CharacterController == null)
            {
                return;
            }

            //攻撃可能数
            this.AttackNum = this.CharacterController.Attack.RestCount.Value;

            // Unlike InitAttackNumParts, this refills every slot to its full motion time and
            // white, whatever the remaining count.
            for (var i = 0; i < this.MaxAttackNum; i++)
            {
                //モーション時間
                var maxMotionTime = this.CharacterController.Attack.AttackMotions[i].MotionTime;

                CommandController.AttackCountSliders[i].value = maxMotionTime;
                CommandController.AttackSliderForeGroundImages[i].color = Color.white;
            }
        }

        /// <summary>
        /// アタック数の無効化
        /// </summary>
        public void DisableAttackNumParts()
        {
            if (this.CharacterController == null)
            {
                return;
            }

            // The count is synced even though every slider is emptied.
            this.AttackNum = this.CharacterController.Attack.RestCount.Value;

            for (var i = 0; i < this.MaxAttackNum; i++)
            {
                CommandController.AttackCountSliders[i].value = 0;
            }
        }

        /// <summary>
        /// 状態異常演出 有効化
        /// </summary>
        /// <param name="abnormalState"></param>
        public void EnabledCharacterState(CharacterAbnormalState abnormalState)
        {
            // Only poison and paralysis have effects here. Other states are ignored.
            switch (abnormalState)
            {
                case CharacterAbnormalState.毒:
                    this.UiAnimation.StatePoisonStart();
                    break;

                case CharacterAbnormalState.麻痺:
                    //行動停止になるので防御状態を解除する
                    if (this.IsShield)
                    {
                        this.CommandController.ShieldGameObject.SetActive(false);
                        this.IsShield = false;
                    }
                    this.UiAnimation.StateParalyStart();
                    break;
            }
        }

        /// <summary>
        /// 状態異常演出 無効化
        /// </summary>
        /// <param name="abnormalState"></param>
        public void DisabledCharacterState(CharacterAbnormalState abnormalState)
        {
            switch (abnormalState)
            {
                case CharacterAbnormalState.毒:
                    this.UiAnimation.StatePoisonEnd();
                    break;

                // Ending paralysis restores gauges and commands only before the attack phase.
                // ChangeCommandEnabled still refuses if the slot is shielded or dead.
                case CharacterAbnormalState.麻痺:
                    this.UiAnimation.StateParalyEnd();

                    // 攻撃開始前であれば
                    if (!this.BattleManager.Turn.IsAttackStart)
                    {
                        this.EnableAttackNumParts();

                        this.ChangeCommandEnabled();
                    }

                    break;
            }
        }

        /// <summary>
        /// Empty in this class, with nothing to set up.
        /// </summary>
        public virtual void Start()
        {
        }

        public virtual void SendExecuteGuard(DeckPosition deckPosition)
        {
            throw new System.NotImplementedException();
        }

        public virtual void ReceiveExecuteGuard()
        {
            throw new System.NotImplementedException();
        }
    }
}
