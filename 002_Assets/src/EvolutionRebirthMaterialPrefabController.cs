/*
 * Shows one material slot of the evolution or rebirth screen. Start creates an item icon and a
 * character icon under Parent, and SetEvolutionMaterial or SetRebirthMaterial shows one of them
 * while hiding the other. Both setters are coroutines that wait for Start's instances and treat an
 * id of 0 as an empty slot handled by Reset. The CanvasGroup drops to half alpha when the
 * requirement is not met. For rebirth, tapping the icon opens the detail of a spare owned copy and
 * then moves on to the confirm view.
 */
using Burst.Shared.Dto.Character;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Components.Common;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Assets.Scripts.Extensions;
using UnityEngine.Events;

public class EvolutionRebirthMaterialPrefabController : MonoBehaviour
{
    public CanvasGroup CanvasGroup;
    public Transform Parent;

    public GameObject EvolutionItemPrefab;
    EvolutionItemPrefabController _evolutionItemPrefabController;

    public Text CountText;

    public GameObject CharacterIconPrefab;
    CharacterIconController _characterIconController;

    public GameObject LuckPanel;
    public Text LuckText;

    void Start()
    {
        var characterIconController = Instantiate(CharacterIconPrefab);
        // Passing false keeps the prefab's local layout instead of its world position.
        characterIconController.transform.SetParent(Parent, false);
        _characterIconController = characterIconController.GetComponent<CharacterIconController>();

        var evolutionItemPrefabController = Instantiate(EvolutionItemPrefab);
        evolutionItemPrefabController.transform.SetParent(Parent, false);
        _evolutionItemPrefabController = evolutionItemPrefabController.GetComponent<EvolutionItemPrefabController>();
    }

    /// <summary>
    /// 進化素材をセットする
    /// </summary>
    public IEnumerator SetEvolutionMaterial(int itemId, int currentCount, int needCount)
    {
        // An id of 0 marks an empty slot: Reset clears it and the coroutine ends.
        if (itemId == 0)
        {
            Reset();

            yield break;
        }

        // Callers may start this before Start has run, so it waits one frame at a time rather than
        // touching a null controller.
        while (_evolutionItemPrefabController == null)
        {
            yield return null;
        }

        if (_characterIconController != null)
        {
            _characterIconController.gameObject.SetActive(false);
        }

        _evolutionItemPrefabController.gameObject.SetActive(true);
        _evolutionItemPrefabController.Set(itemId, currentCount, false);
        CountText.gameObject.SetActive(true);

        // Example: needCount 3 and currentCount 1 give a red "x3(1)" at half alpha, while
        // currentCount 3 gives "x3(3)" at full alpha.
        if (currentCount < needCount)
        {
            CountText.text = $"<color=red>x{needCount}({currentCount})</color>";
            CanvasGroup.alpha = 0.5f;
        }
        else
        {
            CountText.text = $"x{needCount}({currentCount})";
            CanvasGroup.alpha = 1f;
        }
    }

    /// <summary>
    /// 転生素材をセットする
    /// </summary>
    public IEnumerator SetRebirthMaterial(int characterId, int needLuck, bool hasCharacter)
    {
        if (characterId == 0)
        {
            Reset();

            yield break;
        }

        while (_characterIconController == null)
        {
            yield return null;
        }

        if (_evolutionItemPrefabController != null)
        {
            _evolutionItemPrefabController.gameObject.SetActive(false);
        }

        _characterIconController.gameObject.SetActive(true);

        // Collects the equip ids placed in any deck, with duplicates removed.
        var equipIdsInDeck = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks
            .SelectMany(x => x.UserDeckDetails.Select(xx => xx.EquipCharacterId))
            .Distinct()
            .ToArray();

        // Picks the cheapest usable copy: same character, PlusLuck at least needLuck, unlocked and
        // in no deck, with the lowest PlusLuck first. Example: needLuck 2 with free copies at 5
        // and 3 selects the copy at 3.
        var equipCharacter = SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters
            .Where(x => x.CharacterId == characterId && needLuck <= x.PlusLuck && !x.Lock && !equipIdsInDeck.Contains(x.Id))
            .OrderBy(x => x.PlusLuck)
            .FirstOrDefault();

        _characterIconController.Set(characterId, hasCharacter, () =>
        {
            // With no usable copy, the tap does nothing.
            if (equipCharacter == null)
            {
                return;
            }

            SingletonMonoBehaviour<UIPartyEvolutionRebirthManager>.Instance.SwitchToCharacterDetail(equipCharacter, () =>
            {
                SingletonMonoBehaviour<UIPartyEvolutionRebirthManager>.Instance.SwitchToConfirm();
            });
        });

        LuckPanel.SetActive(true);
        LuckText.text = needLuck.ToString();

        // Dimming follows hasCharacter alone, whether or not a usable copy was found above.
        CanvasGroup.alpha = hasCharacter ? 1f : 0.5f;
    }

    /// <summary>
    /// ボタンが押せるか切り替える
    /// </summary>
    public void SetEnabledButtons(bool isEnabled)
    {
        // Only the character icon's button is toggled. This needs Start to have run, because the
        // controller is null before then.
        _characterIconController.Button.enabled = isEnabled;
    }

    public void Reset()
    {
        // Clears the sprites and disables the images, but leaves both icon objects active.
        CanvasGroup.alpha = 1f;

        if (_evolutionItemPrefabController != null)
        {
            _evolutionItemPrefabController.Image.sprite = null;
            _evolutionItemPrefabController.Image.enabled = false;
        }

        CountText.gameObject.SetActive(false);
        CountText.text = string.Empty;

        if (_characterIconController != null)
        {
            _characterIconController.Thumbnail.sprite = null;
            _characterIconController.Thumbnail.enabled = false;
        }

        LuckPanel.gameObject.SetActive(false);
        LuckText.text = string.Empty;
    }
}
