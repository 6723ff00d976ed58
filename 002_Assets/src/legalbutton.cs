/*
 * Requires a Button on the same object; Start does nothing.
 */
using Assets.Scripts.Components.Common;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class LegalButton : MonoBehaviour
{
	void Start()
    {
    }
}
