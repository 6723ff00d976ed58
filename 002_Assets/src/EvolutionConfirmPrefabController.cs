/*
 * Drives the evolution confirmation dialog. Start spawns the material slots and two character
 * cards, and Set fills them once both arrays exist. Set shows the current character, fills the
 * five material slots from the evolution master, and checks level, items, gold and deck cost. It
 * publishes the result to UIPartyEvolutionManager.CanEvolution, then plays a blink animation and
 * voice lines to match. Order matters: _enoughMaterial is reset, SetEvolutionItems may clear it,
 * and only then does CheckCanEvolution read it. The dialog ends with the evolved card and the gold
 * left after evolving.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Character;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class EvolutionConfirmPrefabController : MonoBehaviour
{
    public Transform[] EvolutionCharacterPrefabParents;
    public GameObject EvolutionCharacterPrefab;
    /// <summary>
    /// Index 0 is the before card and index 1 the after card, following the order of
    /// EvolutionCharacterPrefabParents, so at least two parents are needed.
    /// </summary>
    EvolutionCharacterPrefabController[] _evolutionCharacterPrefabControllers;

    public Text AlertTitle;
    public Text InformationUseGold;
    public Text InformationAfterGold;
    public BlinkWithAlphaController BlinkWithAlphaController;

    public Transform[] EvolutionMaterialPrefabParents;
    public GameObject EvolutionMaterialPrefab;
    /// <summary>
    /// Indexed by EvolutionMaterialPosition values 0 to 4, so at least five parents are needed.
    /// </summary>
    EvolutionMaterialPrefabController[] _evolutionMaterialPrefabControllers;

    /// <summary>
    /// Set resets this to true. CreateEvolutionMaterialPrefab only ever sets it to false, when a
    /// required item is short. CheckCanEvolution reads it.
    /// </summary>
    bool _enoughMaterial = true;

    void Start()
    {
        var evolutionMaterialPrefabControllers = new List<EvolutionMaterialPrefabController>();

        // One slot per parent in parent order, so a slot's index equals its
        // EvolutionMaterialPosition value.
        for (int i = 0; i < EvolutionMaterialPrefabParents.Count(); i++)
        {
            var prefab = Instantiate(EvolutionMaterialPrefab);
            prefab.transform.SetParent(EvolutionMaterialPrefabParents[i], false);
            evolutionMaterialPrefabControllers.Add(prefab.GetComponent<EvolutionMaterialPrefabController>());
        }

        _evolutionMaterialPrefabControllers = evolutionMaterialPrefabControllers.ToArray();

        var evolutionCharacterPrefabControllers = new List<EvolutionCharacterPrefabController>();

        foreach (var prefabParent in EvolutionCharacterPrefabParents)
        {
            var prefab = Instantiate(EvolutionCharacterPrefab);
            prefab.transform.SetParent(prefabParent, false);
            evolutionCharacterPrefabControllers.Add(prefab.GetComponent<EvolutionCharacterPrefabController>());
        }

        _evolutionCharacterPrefabControllers = evolutionCharacterPrefabControllers.ToArray();
    }

    /// <summary>
    /// Yields once per frame until Start has built both controller arrays.
    /// </summary>
    IEnumerator WaitInitialize()
    {
        while (_evolutionMaterialPrefabControllers == null || _evolutionCharacterPrefabControllers == null)
        {
            yield return null;
        }
    }

    public void Set(UserEquipCharacterDto data, int needGold)
    {
        // The work is deferred through WaitInitialize, so calling Set before Start has run waits
        // instead of reaching null arrays.
        Observable.FromCoroutine(WaitInitialize)
            .Subscribe(_ =>
            {
                // 再生中のボイスを止める
                SingletonMonoBehaviour<GlobalObject>.Instance.VoiceDisposeAndNew();

                _evolutionCharacterPrefabControllers[0].SetBeforeCharacter(data);

                // The evolved form is looked up in the manager's AfterCharacterMasters by the
                // current master id.
                var afterCharacterMaster = SingletonMonoBehaviour<UIPartyEvolutionManager>.Instance.AfterCharacterMasters[data.CharacterMasterDto.Id];

                // This must be reset before SetEvolutionItems, which can only clear it.
                _enoughMaterial = true;
                //進化アイテムを作成
                SetEvolutionItems(data.CharacterMasterDto.Id);

                List<Voice> voices;
                // This runs after SetEvolutionItems so that _enoughMaterial reflects this
                // character's materials.
                var canEvolution = CheckCanEvolution(needGold, out voices);

                //コストチェック
                //進化させようとしているキャラクターが、どのパーティにも入っていなければ、コストチェックを行わない
                var isInTotalCostCheck = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks
                        .Where(x => x.UserDeckDetails.Any(y => y.EquipCharacterId == data.Id))
                        .All(x =>
                        {
                            // For each deck holding this character, sums the cost of the other
                            // filled slots (id 0 counts as empty). Decks without the character are
                            // filtered out, and All over no decks is true, so the check passes.
                            var totalCost = x.UserDeckDetails
                                .Where(y => y.EquipCharacterId != 0)
                                .Where(y => y.EquipCharacterId != data.Id)
                                .Sum(y => y.UserEquipCharacter.CharacterMasterDto.Cost);

                            // A deck passes when its total is at most MaxDeckCost. For example,
                            // others costing 30 plus an evolved cost of 15 gives 45, which fails
                            // against a maximum of 40; exactly 40 passes.
                            return !(SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.MaxDeckCost < totalCost + afterCharacterMaster.Cost);
                        });

                // A cost overflow replaces whatever title CheckCanEvolution set and adds the
                // general voice line.
                if (!isInTotalCostCheck)
                {
                    canEvolution = false;
                    AlertTitle.text = "進化を行なうとコストオーバーするパーティがあります";

                    voices.Add(Voice.進化に必要な条件を満たしていません);
                }

                // After the step above, this always equals canEvolution.
                SingletonMonoBehaviour<UIPartyEvolutionManager>.Instance.CanEvolution.Value = (!canEvolution) ? false : isInTotalCostCheck;

                // When evolution is possible, the voice subscription goes into GlobalObject's
                // VoiceDisposable, which the VoiceDisposeAndNew call at the start of Set stops on
                // the next call.
                if (canEvolution)
                {
                    //ブリンクアニメーション
                    BlinkWithAlphaController.StartAnimation();
                    //進化できる旨を表示しつつ、ボイス再生
                    SingletonMonoBehaviour<GlobalObject>.Instance.VoiceDisposable.Add(
                        gameObject.PlayVoiceAsync(new[] { Voice.この内容でキャラクターを進化させます, Voice.宜しければ進化ボタンをタップして進化を開始しましょう }, 0, 1.5f)
                        .Subscribe(__ =>
                        {
                        }, ex =>
                        {
                        }).AddTo(gameObject));
                }
                else
                {
                    //ブリンクアニメーション
                    BlinkWithAlphaController.StopAnimation();

                    //進化できない理由　それぞれにあった音声を再生
                    if (voices.Count() == 1)
                    {
                        // Failure always adds at least one voice. With exactly one reason, that
                        // specific line plays.
                        gameObject.PlayVoiceAsync(voices.ToArray(), 0, 0)
                            .Subscribe(__ =>
                            {
                            }, ex =>
                            {
                            }).AddTo(gameObject);
                    }
                    else
                    {
                        // With two or more reasons, only the general voice line plays.
                        gameObject.PlayVoiceAsync(Voice.進化に必要な条件を満たしていません, 0)
                            .Subscribe(__ =>
                            {
                            }, ex =>
                            {
                            }).AddTo(gameObject);
                    }
                }

                // The after card is filled last, from the master looked up earlier.
                _evolutionCharacterPrefabControllers[1].SetAfterCharacter(afterCharacterMaster);

                //所持ゴールドから
                var afterGold = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Gold - needGold;
                InformationUseGold.text = needGold.ToString();
                // A negative result is shown in red; for example, 500 gold with 800 needed shows
                // -300.
                InformationAfterGold.text = (0 > afterGold) ? string.Format("<color=red>{0}</color>", afterGold) : afterGold.ToString();
            })
            .AddTo(gameObject);

    }

    void SetEvolutionItems(int characterId)
    {
        // First throws if no evolution master matches the id.
        var evolutionMaster = SingletonMonoBehaviour<UIPartyEvolutionManager>.Instance.EvolutionMasters.First(x => x.CharacterId == characterId);

        // All slots are cleared first, so slots the new master leaves unused show no stale item.
        _evolutionMaterialPrefabControllers.ForEach(x => x.Reset());

        CreateEvolutionMaterialPrefab(EvolutionMaterialPosition.First, evolutionMaster.ItemId1, evolutionMaster.ItemId1Count);
        CreateEvolutionMaterialPrefab(EvolutionMaterialPosition.Secound, evolutionMaster.ItemId2, evolutionMaster.ItemId2Count);
        CreateEvolutionMaterialPrefab(EvolutionMaterialPosition.Third, evolutionMaster.ItemId3, evolutionMaster.ItemId3Count);
        CreateEvolutionMaterialPrefab(EvolutionMaterialPosition.Fourth, evolutionMaster.ItemId4, evolutionMaster.ItemId4Count);
        CreateEvolutionMaterialPrefab(EvolutionMaterialPosition.Fifth, evolutionMaster.ItemId5, evolutionMaster.ItemId5Count);
    }

    void CreateEvolutionMaterialPrefab(EvolutionMaterialPosition position, int itemId, int needCount)
    {
        var equipItem = SingletonMonoBehaviour<UIPartyEvolutionManager>.Instance.UserEquipEvolutionItems
            .FirstOrDefault(x => x.EvolutionItemMaster.Id == itemId);

        // The slot gets a null item id when the item id or the needed count is 0, meaning it is
        // unused. The owned count falls back to 0 when the user has none of the item.
        _evolutionMaterialPrefabControllers[(int)position]
            .Set((itemId == 0 || needCount == 0) ? (int?)null : itemId, equipItem != null ? equipItem.ItemCount : 0, needCount);

        var userHaveItemCount = (equipItem != null) ? equipItem.ItemCount : 0;

        // Unused slots never count as short. For example, needing 3 while owning 2 clears
        // _enoughMaterial.
        if (itemId != 0 && needCount != 0 && userHaveItemCount < needCount)
        {
            _enoughMaterial = false;
        }
    }

    /// <summary>
    /// Values double as indices into _evolutionMaterialPrefabControllers.
    /// </summary>
    enum EvolutionMaterialPosition
    {
        First = 0,
        Secound = 1,
        Third = 2,
        Fourth = 3,
        Fifth = 4
    }

    /// <summary>
    /// 進化可能かどうか確認して、確認メッセージを入れる
    /// </summary>
    bool CheckCanEvolution(int needGold, out List<Voice> voices)
    {
        // Every failed check adds its voice, but AlertTitle keeps only the first failure, in
        // order: level, then items, then gold.
        voices = new List<Voice>();

        AlertTitle.text = string.Empty;

        var baseCharacter = SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value;

        // The character must be at its maximum level to evolve.
        if (baseCharacter.Level < baseCharacter.MaxLevel)
        {
            AlertTitle.text = "進化に必要なキャラクターレベルが足りません";
            voices.Add(Voice.進化に必要なキャラクターレベルが足りません);
        }

        if (!_enoughMaterial)
        {
            if (string.IsNullOrEmpty(AlertTitle.text))
            {
                AlertTitle.text = "進化に必要なアイテムが足りません";
            }

            voices.Add(Voice.進化に必要なアイテムが足りません);
        }

        // Fails when the gold remaining would go below zero; landing exactly on zero passes.
        if (SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Gold - needGold < 0)
        {
            if (string.IsNullOrEmpty(AlertTitle.text))
            {
                AlertTitle.text = "進化に必要なゴルドが足りません";
            }

            voices.Add(Voice.進化に必要なゴルドが足りません);
        }

        // Any collected reason means evolution is refused; the success title is set only when none
        // was found.
        if (voices.Any()) return false;

        AlertTitle.text = "進化することが可能です！";

        return true;
    }
}
