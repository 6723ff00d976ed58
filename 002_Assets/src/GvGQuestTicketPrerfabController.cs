/*
 * Fills a quest ticket panel. The ticket image is set from the sanctuary type and ticket id
 * through SetQuestTicketImage. Each user's nickname and ticket count go into the matching slot of
 * the parallel NicknameTexts and TicketCountTexts arrays. The two Set overloads differ only in
 * where the ticket comes from: a given master, or the first ticket of the team's first user.
 */
using Assets.Scripts.AssetBundles;
using Burst.Shared.Dto.GvG;
using Burst.Shared.Dto.Item;
using Burst.Shared.Dto.User;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public partial class GvGQuestTicketPrerfabController : MonoBehaviour
{
    public GameObject LoadingImages;

    public Image TicketImage;

    public Text TicketNameText;

    public Text[] NicknameTexts = new Text[5];
    
    public Text[] TicketCountTexts = new Text[5];
    
    private AssetBundleStruct _assetBundleStruct;

    private void Start()
    {
        LoadingImages.SetActive(false);
    }

    public void Set(QuestTicketMasterDto questTicketMaster, UserGvGDto[] userGvGDtos)
    {
        SetQuestTicketImage((Burst.Shared.Common.AppCode.GvGSanctuaryType)questTicketMaster.Type, questTicketMaster.Id);
    
        // Users map to slots by index, so there must be no more users than either text array has
        // slots. Each user must also hold a ticket with this master's id, or First throws.
        for (int i = 0; i < userGvGDtos.Length; i++)
        {
            NicknameTexts[i].text = userGvGDtos[i].NickName;
            TicketCountTexts[i].text =
                $"{userGvGDtos[i].QuestTicketDtos.First(x=>x.QuestTicketMaster.Id == questTicketMaster.Id).ItemCount}枚";
        }
    }
    
    public void Set(TeamGvGDto teamGvGDto)
    {
        var userGvGDtos = teamGvGDto.UserGvGDtos;
        var questTicket = userGvGDtos.First().QuestTicketDtos.First();
        SetQuestTicketImage(teamGvGDto.SanctuaryType, questTicket.QuestTicketMaster.Id);

        for (int i = 0; i < userGvGDtos.Length; i++)
        {
            NicknameTexts[i].text = userGvGDtos[i].NickName;
            TicketCountTexts[i].text =
                $"{userGvGDtos[i].QuestTicketDtos.First().ItemCount} 枚";
        }
    }

    private void OnDestroy()
    {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false);
    }
}
