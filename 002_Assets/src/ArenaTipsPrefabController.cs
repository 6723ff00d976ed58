/*
 * Fills one tips card in one of two forms. The first form shows arena progress as points over a
 * total. The second shows a rule with its title in brackets and its text in white.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArenaTipsPrefabController : MonoBehaviour
{
    public Text TitleText;
    public Text DetailText;

    public void SetArenaHistory(int rankPoint, int rankUpPoint)
    {
        TitleText.text = "【アリーナ戦績】";
        DetailText.text = $"<color=#969696>ランクアップまでのポイント：</color><color=white>{rankPoint}</color><color=#969696>/{rankUpPoint}pt</color>";
    }

    public void SetArenaRule(string title, string description)
    {
        TitleText.text = $"【{title}】";
        DetailText.text = $"<color=white>{description}</color>";
    }
}
