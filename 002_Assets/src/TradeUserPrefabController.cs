/*
 * Shows one row for a trade user, or a placeholder while no user is assigned. Start instantiates
 * the character icon and wires the button. Set is a coroutine that stores the user, toggles the
 * panels through Init, and waits until Start has created the icon controller before setting the
 * leader icon. A click records the user's Uid as the target. In Search mode it clears the trade
 * cache and then joins a room named after that Uid; in any other mode it calls OnSelectUser.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.TradeSceneName.PhotonVersion;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class TradeUserPrefabController : MonoBehaviour
{
    public GameObject DetailPanel;
    public GameObject LookingPanel;
    public Button Button;
    public Text PlayerNameText;
    public Transform CharacterIconParent;
    public GameObject CharacterIconPrefab;

    private CharacterIconController _characterIconController;
    private TradePhotonPlayerProperties _tradeUser;

    private TradePhotonRoom _room;

    private void Start()
    {
        var icon = Instantiate(CharacterIconPrefab);
        icon.transform.SetParent(this.CharacterIconParent, false);
        _characterIconController = icon.GetComponent<CharacterIconController>();
        Button.OnClickResistOverlapAction(() =>
        {
            SingletonMonoBehaviour<UITradeManager>.Instance.TargetUid = _tradeUser.Uid;
            if (SingletonMonoBehaviour<UITradeManager>.Instance.TradeType == TradeType.Search)
            {
                // The room is looked up only on the first search click and reused after that.
                if (_room == null)
                {
                    _room = FindObjectOfType<TradePhotonRoom>();
                }
                // JoinRoom runs only from this success callback, so the room is joined after the
                // cache is cleared.
                SingletonMonoBehaviour<UITradeManager>.Instance.ClearCache(OnSuccessClearTradeache);
            }
            else
            {
                SingletonMonoBehaviour<UITradeManager>.Instance.OnSelectUser();
            }
        });
    }

    private void OnSuccessClearTradeache()
    {
        _room.JoinRoom(_tradeUser.Uid.ToString());
    }

    public IEnumerator Set(TradePhotonPlayerProperties data)
    {
        this._tradeUser = data;
        if (_tradeUser == null)
        {
            Init();
            yield break;
        }
        Init();
        PlayerNameText.text = this._tradeUser.Nickname;
        // Set can start before Start has run, so this polls once per frame until the icon exists.
        while (_characterIconController == null)
            yield return null;
        _characterIconController.Set(_tradeUser.LeaderId, false);
    }

    private void Init()
    {
        if (_tradeUser == null)
        {
            DetailPanel.SetActive(false);
            LookingPanel.SetActive(true);
            // Setting both flags means an empty row neither looks clickable nor reacts to a click.
            Button.interactable = Button.enabled = false;
        }
        else
        {
            DetailPanel.SetActive(true);
            LookingPanel.SetActive(false);
            Button.interactable = Button.enabled = true;
        }
    }
}
