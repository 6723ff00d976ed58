/*
 * Wraps a Unity Animator so a status icon can show or hide dead, poison and paralysis states
 * through bool parameters. The constructor maps each AnimatorParameter member to its own name.
 * Each Start or End method sets the matching parameter to true or false, and StateNormal clears
 * all three.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class UISkillTargetAnimation
    {
        private readonly Animator _animator;
        private readonly Dictionary<AnimatorParameter, string> _animatorParameterStrings;

        public UISkillTargetAnimation(Animator animator)
        {
            _animator = animator;
            // Enum.GetNames returns IsPoisonFlg, IsParalyFlg and IsDeadFlg. Each name is parsed
            // back to its member and mapped to itself, so the Animator must have parameters with
            // exactly these names.
            _animatorParameterStrings = System.Enum.GetNames(typeof (AnimatorParameter))
                .ToDictionary(
                    x => (AnimatorParameter) System.Enum.Parse(typeof (AnimatorParameter), x), y => y);
        }

        public void StateNormal()
        {
            //ステータスアイコンの場合、通常時はアイコンは何も表示しない。
            StateDeadEnd();
            StateParalyEnd();
            StatePoisonEnd();
        }

        public void StateDeadStart()
        {
            _animator.SetBool(_animatorParameterStrings[ AnimatorParameter.IsDeadFlg], true);
        }

        public void StateDeadEnd()
        {
            _animator.SetBool(_animatorParameterStrings[ AnimatorParameter.IsDeadFlg], false);
        }

        public void StatePoisonStart()
        {
            _animator.SetBool(_animatorParameterStrings[ AnimatorParameter.IsPoisonFlg], true);
        }

        public void StatePoisonEnd()
        {
            _animator.SetBool(_animatorParameterStrings[ AnimatorParameter.IsPoisonFlg], false);
        }

        public void StateParalyStart()
        {
            _animator.SetBool(_animatorParameterStrings[ AnimatorParameter.IsParalyFlg], true);
        }

        public void StateParalyEnd()
        {
            _animator.SetBool(_animatorParameterStrings[ AnimatorParameter.IsParalyFlg], false);
        }

        /// <summary>
        /// Member names are also the Animator parameter names, so renaming a member here changes
        /// the string passed to SetBool.
        /// </summary>
        private enum AnimatorParameter
        {
            IsPoisonFlg,
            IsParalyFlg,
            IsDeadFlg
        }
    }
}
