/*
 * Loads the boss icon and keeps the subscription in _disposable. Errors are ignored, and the
 * sprite is set only while BossImage exists.
 */
using Assets.Scripts.AssetBundles;
using UniRx;

public partial class RaidJoinPrefabController
{
	/// <summary>
	/// ボスのアイコンを読み込んで表示する
	/// </summary>
	private void SetBossCharacterIconImage(int characterId)
	{
		_disposable = CharacterAssetBundle.GetIconObservable(characterId, out _assetBundleStruct)
			.Subscribe(sprite =>
			{
				if (BossImage)
				{
					BossImage.sprite = sprite;
				}
			}, ex => { });
	}
}
