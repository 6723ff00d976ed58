/*
 * Builds the profile screen's deck display. Set is a coroutine that handles each filled deck slot.
 * It waits until ProfilePrefabController.MotionDict holds that character's motion, then
 * instantiates it under the slot's motion parent. For characters of rarity 6 or higher, it also
 * waits for and adds an element effect under the slot's effect parent. Renderers under each slot
 * get a per-slot sorting offset, and every created object starts hidden. ShowCharacter waits for
 * Set to finish, then reveals the objects and hides the loading images. Clear destroys them and
 * resets the completion flag for another Set.
 */
using Assets.Scripts.Components.Common;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.User;
using UnityEngine;

public class UIProfileDeckPrefabController : MonoBehaviour
{
    public const int EffectTargetMinRarity = 6;

    public GameObject LoadingImages;
    public GameObject[] Characters;
    public GameObject[] EffectParents;
    public GameObject[] MotionParents;
    public float MotionScale;
    public float EffectPositionY;

    private bool _isCompleted;
    private Dictionary<DeckPosition, GameObject> _objects = new Dictionary<DeckPosition, GameObject>();
    private Dictionary<DeckPosition, GameObject> _effectObjects = new Dictionary<DeckPosition, GameObject>();

    /// <summary>
    /// Sorting offsets per slot. Position3 draws above Position4, which draws above Position2 and
    /// then Position1. Example: a sprite with order 5 in slot 3 becomes 405.
    /// </summary>
    private readonly Dictionary<DeckPosition, int> _sortingOrders = new Dictionary<DeckPosition, int>
    {
        {DeckPosition.Position1, 100},
        {DeckPosition.Position2, 200},
        {DeckPosition.Position3, 400},
        {DeckPosition.Position4, 300},
    };



    void Awake()
    {
        // Motion parents are scaled uniformly in x and y, while z stays 1.
        MotionParents.ForEach(x => x.transform.localScale = new Vector3(MotionScale, MotionScale, 1));
    }

	public IEnumerator Set(UserDeckDto userDeck)
	{
		_objects = new Dictionary<DeckPosition, GameObject>();
		_effectObjects = new Dictionary<DeckPosition, GameObject>();
        foreach (var userDeckDetail in userDeck.UserDeckDetails.Where(x => x != null))
        {

			if (userDeckDetail.UserEquipCharacter == null || userDeckDetail.UserEquipCharacter.CharacterMasterDto == null)
				continue;

			var detail = userDeckDetail;

			// Waits one frame at a time until this character's motion is registered. If it never
			// is, Set never completes and ShowCharacter keeps waiting.
			while (!ProfilePrefabController.MotionDict.ContainsKey(detail.UserEquipCharacter.CharacterId))
				yield return null;

			var motion = ProfilePrefabController.MotionDict[detail.UserEquipCharacter.CharacterId];
			// The array index is the position's numeric value minus one, so slots whose parent is
			// null are skipped.
			if (MotionParents[(int)detail.DeckPositionId - 1] == null)
				continue;

			var instantiatedMotion = (GameObject)Instantiate(motion, Vector3.zero, Quaternion.identity);
			var scale = instantiatedMotion.transform.localScale;
			instantiatedMotion.name = detail.UserEquipCharacter.CharacterMasterDto.Id.ToString();
			instantiatedMotion.transform.SetParent(MotionParents[(int)detail.DeckPositionId - 1].transform);
			// Restores the prefab's own scale, because SetParent without a second argument keeps
			// the world transform and would change the local scale under a scaled parent.
			instantiatedMotion.transform.localScale = scale;
			instantiatedMotion.transform.localPosition = Vector3.zero;
			// Collects every sprite under the parent, including inactive ones, not only the new
			// motion's, and adds the slot offset to each one.
			var spriteRenderers = instantiatedMotion.transform.parent.GetComponentsInChildren<SpriteRenderer>(true);

			spriteRenderers.ForEach(y =>
			{
				y.sortingOrder += _sortingOrders[detail.DeckPositionId];
			});
			//画面初期の時は表示しない
			instantiatedMotion.SetActive(false);
			_objects[detail.DeckPositionId] = instantiatedMotion;

			//6星未満の時はエフェクトを追加しない
			if (userDeckDetail.UserEquipCharacter.CharacterMasterDto.Rarity < EffectTargetMinRarity) continue;
            while (!ProfilePrefabController.EffectDict.ContainsKey(detail.UserEquipCharacter.CharacterMasterDto.Element))
                yield return null;

            var effect = ProfilePrefabController.EffectDict[detail.UserEquipCharacter.CharacterMasterDto.Element];


			if (EffectParents[(int)detail.DeckPositionId - 1] == null)
				continue;

            var instantiated = (GameObject)Instantiate(effect, Vector3.zero, Quaternion.identity);
            instantiated.transform.SetParent(EffectParents[(int)detail.DeckPositionId - 1].transform);
		    instantiated.transform.localPosition = new Vector3(0, EffectPositionY);
			// Without includeInactive, only active renderers are collected. The new effect is
			// still active at this point, so it gets the offset.
			var renderers = instantiated.transform.parent.GetComponentsInChildren<Renderer>();
            renderers.ForEach(y =>
            {
                y.sortingOrder += _sortingOrders[detail.DeckPositionId];
            });
            //画面初期の時は表示しない
            instantiated.SetActive(false);
            _effectObjects[detail.DeckPositionId] = instantiated;

        }
        // One extra frame passes before completion is flagged for ShowCharacter.
        yield return null;
		_isCompleted = true;
    }

    public IEnumerator ShowCharacter()
    {
	    //キャラの生成が終わるまで待つ
	    while (!_isCompleted)
		    yield return null;

	    // Any exception while revealing is caught and ignored. If it happens before the last step,
	    // LoadingImages stays visible.
	    try
	    {
		    foreach (var obj in _objects)
		    {
			    obj.Value.SetActive(true);

			    if (_effectObjects.ContainsKey(obj.Key))
				    _effectObjects[obj.Key].SetActive(true);
		    }

		    LoadingImages.SetActive(false);
	    }
		catch (System.Exception)
		{
		}
    }

    public void Clear()
    {
        // Destroys the created objects but leaves the dictionaries filled; the next Set replaces
        // them with new ones.
        _objects.ForEach(x => Destroy(x.Value));
        _effectObjects.ForEach(x => Destroy(x.Value));

        // Resetting the flag makes a later ShowCharacter wait again for the next Set.
        _isCompleted = false;
        LoadingImages.SetActive(true);
    }
}
