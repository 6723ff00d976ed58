/*
 * A group header that shows a name and deactivates itself once its Count is zero or less.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// キャラクターアイコンのグループ見出し。アイコンは CharacterIconParent の下に並ぶ。
/// 中のアイコンが無くなったらグループごと隠す
/// </summary>
public class CharacterIconGroupingPrefabController : MonoBehaviour
{
    public Text NameText;
    public Transform CharacterIconParent;
    public IntReactiveProperty Count = new IntReactiveProperty();

    private void Start()
    {
        // Count starts at 0 and the subscription receives the current value, so a header whose Set
        // has not run with a non-empty array by Start is hidden right away.
        Count.Where(x => x <= 0).Subscribe(_ => gameObject.SetActive(false)).AddTo(this);
    }

    public void Set(CharacterIconGroupingStruct data)
    {
        NameText.text = data.Name;
        Count.Value = data.EquipCharacters.Length;
    }
}
