using UnityEngine;


/// <summary>
///  Documents the <b>PhotonNetwork</b>-pluggable replacement of the pooling. Implement this to have your own custom pooling for <b>GameObjects</b> that are wanted for runtime network instantiation.
/// </summary>
public interface IPunPrefabPool
{
	/// <summary>
	/// Called to instantiate a prefab with particular id, position and rotation.
	/// </summary>
	/// <returns>The GameObject representation of the prefab, or null.</returns>
	GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

	/// <summary>
	/// Called when a pooled <b>GameObject</b> should be destroyed.
	/// </summary>
	/// <param name="gameObject">The instance to destroy.</param>
	void Destroy(GameObject gameObject);
}
