/*
 * Gives a button its normal, highlighted, pressed and disabled sprites from one asset bundle when
 * the component starts. Loaded sprite arrays are kept in a static dictionary keyed by the bundle
 * path and the four names, so a later instance with identical settings reuses them. Otherwise
 * Start loads each named sprite at once and waits for all of them as a coroutine, then SetSprite
 * assigns them by name. Destroying any instance empties the whole shared cache and unloads the
 * bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AssetBundles;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class AssetBundleBtnImage : MonoBehaviour
{
	public string AssetBundlePath;
	public string DefaultAssetName;
	public string HighlightedAssetName;
	public string PressedAssetName;
	public string DisabledAssetName;

	private Button _targetButton;

	private static readonly Dictionary<Tuple<string, string, string, string, string>, Sprite[]> Loaded = new Dictionary<Tuple<string, string, string, string, string>, Sprite[]>();
	public bool IsDone { get; private set; }

	IEnumerator Start()
	{
		_targetButton = GetComponent<Button>();
		var key = Tuple.Create(AssetBundlePath, DefaultAssetName, HighlightedAssetName, PressedAssetName, DisabledAssetName);
		Sprite[] cached;
		if (Loaded.TryGetValue(key, out cached))
		{
			SetSprite(cached);
			yield break;
		}
		var AssetNames = new[]
		{
			DefaultAssetName, HighlightedAssetName, PressedAssetName, DisabledAssetName
		};
		// Null or empty names are skipped, so unset states load nothing.
		var assetbundles = AssetNames
			.Where(x => !string.IsNullOrEmpty(x))
			.Select(x => new AssetBundleStruct()
			{
				AssetBundlePath = AssetBundlePath,
				AssetName = x
			})
			.ToArray();
		// All loads run together, and the callback fires once with every sprite. An error goes to
		// an empty handler, which leaves IsDone false.
		yield return assetbundles
			.Select(x => ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(x, null))
			.WhenAll()
			.StartAsCoroutine(sprites =>
			{
				Loaded[key] = sprites;
				SetSprite(sprites);
			}, ex => { });
	}

	private void SetSprite(IEnumerable<Sprite> sprites)
	{
		if (sprites == null)
		{
			return;
		}
		var spriteState = new SpriteState();
		foreach (var sprite in sprites)
		{
			// Matching is by sprite name and stops at the first equal name, so a name shared by
			// two states fills only the earlier one.
			if(sprite.name == DefaultAssetName)
			{
				_targetButton.image.sprite = sprite;
				_targetButton.image.enabled = true;
			}
			else if(sprite.name == HighlightedAssetName)
			{
				spriteState.highlightedSprite = sprite;
			}
			else if (sprite.name == PressedAssetName)
			{
				spriteState.pressedSprite = sprite;
			}
			else if (sprite.name == DisabledAssetName)
			{
				spriteState.disabledSprite = sprite;
			}
		}
		_targetButton.spriteState = spriteState;
		IsDone = true;
	}

	private void OnDestroy()
	{
		Loaded.Clear();
		if (!string.IsNullOrEmpty(AssetBundlePath))
		{
			AssetBundleManager.UnloadAssetBundle(AssetBundlePath, false, false);
		}
	}
}
