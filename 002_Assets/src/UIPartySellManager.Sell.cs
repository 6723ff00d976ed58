/*
 * Sells the selected characters after the player confirms. The confirmation wording depends on the
 * highest rarity in the selection. On success, the gold is credited and the sold characters are
 * removed from GlobalObject, and then the selection and display are reset.
 */
using System;
using System.Linq;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Common;
using Burst.Shared.Dto.Party;
using UniRx;

public partial class UIPartySellManager
{
    /// <summary>
    /// 売却内容を確認してから売却する
    /// </summary>
    private void ExecuteSell()
    {
        // A selection holding a character of rarity 4 or more gets the alert wording.
        var message = CharacterIconManager.Instance.SelectedCharacters.Any(x => x.CharacterMasterDto.Rarity >= 4)
            ? ConfirmAlert
            : ConfirmNormal;

        // SellRequestApi runs only when the player chooses the sell button in the notice.
        NoticeManager.Instance.CreateNoticeShort("売却確認", message, "売却する", SellRequestApi, "キャンセル");
    }

    private void SellRequestApi()
    {
        // _getGold is sent as it stands, and the ids are taken from the selection at the moment of
        // sending.
        var parameter = new PartySellParameter
        {
            AddedGold = _getGold,
            EquipCharacterIds = CharacterIconManager.Instance.SelectedCharacters.Select(x => x.Id).ToArray()
        };

        // The sent parameter is passed on to OnSuccessSell, so local gold and the character list
        // change by exactly what the server was told.
        ObservableAPI.PostApiAsync("api/PartyApi/Sell", parameter)
            .Subscribe(_ => OnSuccessSell(parameter), ex => ApiUtil.OnFail(ex, SellRequestApi))
            .AddTo(this);
    }

    private void OnSuccessSell(PartySellParameter parameter)
    {
        // Gold never passes the 99999999 cap that the confirmation warned about.
        GlobalObject.Instance.UserInfo.Gold = Math.Min(AppCode.MaxGold, GlobalObject.Instance.UserInfo.Gold + parameter.AddedGold);
        GlobalObject.Instance.RemoveUserEquipCharacters(parameter.EquipCharacterIds.ToList());

        // The selection is cleared only after the sold characters are gone from GlobalObject.
        CharacterIconManager.Instance.Reset();
        ResetInfomation();
        ResetDisplay();
    }
}
