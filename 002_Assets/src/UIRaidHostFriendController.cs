/*
 * Lists the helpers a player can bring into a raid and leads on to the deck panel, serving both
 * the host and the join path. Reading CurrentDisplay also writes the manager's Display, which
 * Title, PreviousController and the deck panel then test.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Burst.Shared.Dto.Quest;
using UnityEngine;

public class UIRaidHostFriendController : UIAbstractRaidModeController
{
    public UIScrollViewController ScrollView;
    public GameObject HelperSelectPrefab;

    public override string Title
    {
        // The host title is used for any of the three host displays, the join title otherwise.
        get
        {return SingletonMonoBehaviour<UIRaidModeManager>.Instance.Display != UIRaidModeManager.RaidDisplay.RaidHostSmall && SingletonMonoBehaviour<UIRaidModeManager>.Instance.Display != UIRaidModeManager.RaidDisplay.RaidHostFriend && SingletonMonoBehaviour<UIRaidModeManager>.Instance.Display != UIRaidModeManager.RaidDisplay.RaidHostDeck ? "レイドクエスト（乱入）" : "レイドクエスト（ホスト）"; }
    }

    public override string SubTitle
    {
        get { return "助っ人選択"; }
    }

    public override UIAbstractRaidModeController NextController
    {
        get { return SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidHostDeckPanel; }
    }

    public override UIAbstractRaidModeController PreviousController
    {
        // When Display is RaidHostFriend or RaidHostDeck, back leads to RaidHostSmallPanel; any
        // other value leads to RaidJoinPanel.
        get { return SingletonMonoBehaviour<UIRaidModeManager>.Instance.Display == UIRaidModeManager.RaidDisplay.RaidHostFriend || SingletonMonoBehaviour<UIRaidModeManager>.Instance.Display == UIRaidModeManager.RaidDisplay.RaidHostDeck ? SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidHostSmallPanel : (UIAbstractRaidModeController)SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidJoinPanel; }
    }

    public override UnityEngine.Events.UnityAction BackButtonAction
    {
        get { return () => SingletonMonoBehaviour<UIRaidModeManager>.Instance.OnGoBack(this); }
    }

    public override UIRaidModeManager.RaidDisplay CurrentDisplay
    {
        get
        {
            // The getter has a side effect: it maps the three host displays to RaidHostFriend and
            // every other value to RaidJoinFriend, then stores the result in the manager, e.g.
            // RaidHostSmall becomes RaidHostFriend.
            UIRaidModeManager.RaidDisplay display;
            
            if (SingletonMonoBehaviour<UIRaidModeManager>.Instance.Display == UIRaidModeManager.RaidDisplay.RaidHostSmall || SingletonMonoBehaviour<UIRaidModeManager>.Instance.Display == UIRaidModeManager.RaidDisplay.RaidHostFriend || SingletonMonoBehaviour<UIRaidModeManager>.Instance.Display == UIRaidModeManager.RaidDisplay.RaidHostDeck)
            {
                display = UIRaidModeManager.RaidDisplay.RaidHostFriend;
                SingletonMonoBehaviour<UIRaidModeManager>.Instance.Display = display;
                return display;
            }

            display = UIRaidModeManager.RaidDisplay.RaidJoinFriend;
            SingletonMonoBehaviour<UIRaidModeManager>.Instance.Display = display;
            return display;
        }
    }

    public override Voice[] CurrentVoice
    {
        get { return new[] { Voice.助っ人をタップで選択してください }; }
    }

    private void Start()
    {
        // リーダー登録がない助っ人は除く
        var dtos = SingletonMonoBehaviour<UIRaidModeManager>.Instance.HelperList.Where(x => x.LeaderCharacter != null).ToArray();
        // The list follows HelperList order.
        StartCoroutine(ScrollView.CreateScrollView(dtos,
                                                   HelperSelectPrefab,
            SetDataToScrollView,
                                                   ScrollViewType.Vertical
                  ));
    }

    private void SetDataToScrollView(GameObject targetObj, QuestHelperDto dto, int index)
    {
        var prefab = targetObj.GetComponentInChildren<QuestHelperSelectPrefabController>();

        // The callback given to the row opens its leader's detail, passing RaidHostFriend as the
        // display to return to on either path.
        prefab.SetDataRaid(dto, () =>
        {
            SingletonMonoBehaviour<UIRaidModeManager>.Instance.ShowCharacterDetail(
                this.gameObject,
                dto.LeaderCharacter,
                UIRaidModeManager.RaidDisplay.RaidHostFriend);
        });
    }
}
