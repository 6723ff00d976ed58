/*
 * Shows the global loading indicator one second after start and hides it three seconds later.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using UnityEngine;

public class LoadingDebug : MonoBehaviour {

	IEnumerator Start() {

		yield return new WaitForSeconds(1);

		GlobalNavigatorController.Instance.StartLoading();

		yield return new WaitForSeconds(3);

		GlobalNavigatorController.Instance.EndLoading();
	}
}
