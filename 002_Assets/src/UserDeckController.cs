/*
 * Spawns one character icon from the prefab, names it after the character master id and parents it
 * under the given transform, optionally marking it as the helper.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class UserDeckController : MonoBehaviour
{
	public GameObject CharacterIconPrefab;
	public GameObject HelperText;

	public void CreateCharacterIcon(MonoBehaviour monoBehaviour, Transform parent, UserEquipCharacterDto userEquipCharacter, bool isHelper = false)
	{
		var dto = userEquipCharacter;

		var ins = (GameObject)Instantiate(CharacterIconPrefab, transform.position, Quaternion.identity);
		ins.name = dto.CharacterMasterDto.Id.ToString();
		ins.transform.SetParent(parent, false);

		var ctrl = ins.GetComponent<CharacterIconController>();
		ctrl.SetData(dto.CharacterMasterDto.Id, dto.CharacterMasterDto.Element, false);
		if (isHelper)
		{
			// HelperText is a single object that moves under the new icon, so marking a second
			// icon as helper takes the text away from the first.
			HelperText.transform.SetParent(ins.transform, false);
			HelperText.gameObject.SetActive(true);
		}
	}
}
