/*
 * Fills one deck page with character icons: one for each deck slot that has a nonzero
 * EquipCharacterId, then, when a helper is given, the helper's leader, created with the extra flag
 * set to true.
 */
using UnityEngine;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.User;

public class QuestSelectDeckSelectPrefabController : MonoBehaviour
{
    public UserDeckController UserDeckController;

    public void CreateUserDeckCharacter(MonoBehaviour monoBehaviour, UserDeckDto userDeck, QuestHelperDto helper)
    {
        foreach (var userDeckDetail in userDeck.UserDeckDetails)
        {
            // A zero id marks an empty slot, which gets no icon.
            if (userDeckDetail.EquipCharacterId == 0)
                continue;

            UserDeckController.CreateCharacterIcon(
                monoBehaviour,
                UserDeckController.transform,
                userDeckDetail.UserEquipCharacter);
        }

        if (helper != null)
        {
            UserDeckController.CreateCharacterIcon(monoBehaviour, UserDeckController.transform, helper.LeaderCharacter,
                true);
        }
    }
}
