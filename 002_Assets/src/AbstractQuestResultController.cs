/*
 * Declares an empty abstract MonoBehaviour base that has no members.
 */
using UnityEngine;
using Burst.Shared.Dto.Quest;

public abstract class AbstractQuestResultController : MonoBehaviour
{
}
