/*
 * Base for battle menu buttons that toggle between selected and unselected states and can be
 * disabled for a tutorial. Subclasses supply the four start and end hooks and call Init to cache
 * the UI root manager. They then use OnSelect, which records in the scene history the action that
 * undoes the toggle, and OnChangeLayer, which moves the command buttons between the UI and
 * disabled layers.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Assets.Scripts.Components.BattleSceneName.UIControllers
{
    public abstract class AbstractUIMenuController : MonoBehaviour
    {
        protected UIRootManager UiRootManager;
        public bool IsTutorialEvent { get; private set; }

        public Button SelfButton;
        public GameObject DisableImage;
        public bool IsSelected { get; set; }

        protected void Init()
        {
            UiRootManager = UIRootManager.Instance;
        }

        /// <summary>
        /// Once set, the tutorial flag is never cleared here.
        /// </summary>
        public void ChangeTutorialEvent()
        {
            IsTutorialEvent = true;
            OnDisableStart();
        }

        public abstract void OnDisableStart();

        public abstract void OnDisableEnd();

        public abstract void OnSelectStart();

        public abstract void OnSelectEnd();

        /// <summary>
        /// OnSelect reads IsSelected but never changes it. Going back from the selected state runs
        /// the root menu's click, and going back from the unselected state reruns OnSelect.
        /// </summary>
        protected void OnSelect()
        {
            if (IsSelected)
            {
                OnSelectEnd();
                GlobalSceneHistory.AddAction(UiRootManager.UiMenuController.OnClick);
            }
            else
            {
                OnSelectStart();
                GlobalSceneHistory.AddAction(OnSelect);
            }
        }

        protected void OnChangeLayer(bool isEnabled)
        {
            // Passing true includes inactive children, and the result also contains the command
            // button's own transform.
            UiRootManager.UiCommandButton.GetComponentsInChildren<Transform>(true)
                .ForEach(
                    x => x.gameObject.layer = !isEnabled ? ClientConst.DisableLayer : ClientConst.UILayer);
        }
    }
}
