/*
 * Fills a character's name panel with its id, name, luck string and one star per rank. The two Set
 * overloads differ only in showing either the type panel or the cost panel. Neither one hides the
 * other panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Core.Character;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;

public class CharacterNameController : MonoBehaviour
{
    public Text CharacterIdText;
    public Text CharacterNameText;
    /// <summary>タイプの表記エリア</summary>
    public GameObject CharacterTypePanel;
    /// <summary>キャラのタイプ</summary>
    public Text CharacterTypeText;
    /// <summary>素材キャラのコストエリア</summary>
    public GameObject CostPanel;
    /// <summary>素材キャラのコスト</summary>
    public Text CostText;
    /// <summary>ランクのグループ</summary>
    public GameObject CharacterRankGroup;
    /// <summary>ランクの星オブジェクトプレハブ</summary>
    public GameObject RankStarPrefab;
    /// <summary>
    /// 運の数値テキスト
    /// </summary>
    public Text LuckText;

    public void Set(int characterId, string characterName, int characterRank, int plusLuck, CharacterStatusType characterType)
    {
        // The format pads to three digits, so 7 becomes 007, while 1234 stays 1234.
        CharacterIdText.text = characterId.ToString("000");
        CharacterNameText.text = characterName;

        CharacterTypePanel.SetActive(true);
        CharacterTypeText.text = "タイプ：" + characterType;

        LuckText.text = CharacterUtil.GetLuckString(characterRank, plusLuck, withColor: true);

        // Destroy takes effect at the end of the frame, so the old stars are still present this
        // frame while the new ones are added.
        var children = CharacterRankGroup.GetChildren(false);
        foreach (var child in children) { Destroy(child); }
        // A rank of zero or less creates no stars. Each star is named after its index.
        for (var i = 0; i < characterRank; i++)
        {
            //星生成
            var star = (GameObject) Instantiate(RankStarPrefab, CharacterRankGroup.transform.localPosition, Quaternion.identity);
            star.name = i.ToString();
            // Passing false keeps the star's local transform values relative to the rank group
            // instead of its world position.
            star.transform.SetParent(CharacterRankGroup.transform, false);
        }
    }

    /// <summary>
    /// Cost-panel variant of Set for material characters. It shows the cost value in place of the
    /// type.
    /// </summary>
    public void Set(int characterId, string characterName, int characterRank, int plusLuck, int cost)
    {
        CharacterIdText.text = characterId.ToString("000");
        CharacterNameText.text = characterName;

        CostPanel.SetActive(true);
        CostText.text = cost.ToString();

        LuckText.text = CharacterUtil.GetLuckString(characterRank, plusLuck, withColor: true);

        var children = CharacterRankGroup.GetChildren(false);
        foreach (var child in children) { Destroy(child); }
        for (var i = 0; i < characterRank; i++)
        {
            //星生成
            var star = (GameObject) Instantiate(RankStarPrefab, CharacterRankGroup.transform.localPosition, Quaternion.identity);
            star.name = i.ToString();
            star.transform.SetParent(CharacterRankGroup.transform, false);
        }
    }
}
