/*
 * Sets up the tutorial start screen. Start picks button behaviour from the stored tutorial status
 * and whether a PlayerPrefs key exists. In the battle state it either offers only a skip or plays
 * voice guidance and wires the battle button to load the tutorial battle. In any other state both
 * buttons go to the home scene. Two background wave animations then begin half a second and two
 * seconds after Start runs.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using static Burst.Shared.Common.AppCode;

public partial class TutorialStartController : TopAbstractController
{
	public Button GoToBattleButton;
	public Button SkipButton;
	public Text Description;
	public WaveAnimationController Background01Wave;
	public WaveAnimationController Background02Wave;

	public override TopAbstractController CurrentController
	{
		get
		{
			return this;
		}
	}

	public override TopAbstractController NextController
	{
		get
		{
			return null;
		}
	}

	public override string Title
	{
		get
		{
			return "チュートリアル開始";
		}
	}

	private void OnEnable()
	{
		Init();
	}

	private IEnumerator Start()
	{
		var disposable = new CompositeDisposable();

		// Only the Battle tutorial state offers the tutorial battle; every other state sends both
		// buttons to the home scene.
		if (Assets.Scripts.Components.Common.SingletonMonoBehaviour<GlobalObject>.Instance.TutorialUser.TutorialStatus == TutorialState.Battle)
		{
			// When this key is present, the battle entry is hidden and only skipping is possible.
			// OnSuccessSkipTutorial deletes the same key.
			if (PlayerPrefs.HasKey("fbSP.RH%eEek@#6#"))
			{
				Description.text = "チュートリアルはスキップするぞ。";

				SkipButton.OnClickResistOverlapAction(SkipTutorial);
				GoToBattleButton.gameObject.SetActive(false);
			}
			else
			{
				// The subscription is kept in the CompositeDisposable so the battle button can
				// stop the guidance voices when it is pressed.
				disposable.Add(gameObject.PlayVoiceAsync(new[]
				{
					Voice.チュートリアルバトルを開始します,
					Voice.音声ガイダンスで進行致しますので音量をONにしてください,
				}).Subscribe());

				GoToBattleButton.OnClickResistOverlapAction(() =>
				{
					// Disposing first stops any voice still playing before the battle loads.
					disposable.Dispose();

					var battleApiController = gameObject.AddComponent<BattleApiController>();
					battleApiController.OnTutorialLoad();
				});

				SkipButton.OnClickResistOverlapAction(SkipTutorial);
			}
		}
		else
		{
			GoToBattleButton.OnClickResistOverlapAction(() =>
			{
				SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
				gameObject.SetActive(false);
			});

			SkipButton.OnClickResistOverlapAction(() =>
			{
				SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
				gameObject.SetActive(false);
			});
		}

		// Both waves get the same start and end size and colours. Only their start times differ,
		// so they overlap as staggered ripples.
		Background01Wave.Set(new Vector2(0, 0), new Vector2(1536, 1536), new Color32(90, 90, 90, 255), new Color32(120, 120, 120, 0));
		Background02Wave.Set(new Vector2(0, 0), new Vector2(1536, 1536), new Color32(90, 90, 90, 255), new Color32(120, 120, 120, 0));

		yield return new WaitForSeconds(0.5f);

		StartCoroutine(Background01Wave.StartAnimation());

		// This wait adds to the earlier 0.5 s, so the second wave starts 2.0 s after Start began.
		yield return new WaitForSeconds(1.5f);

		StartCoroutine(Background02Wave.StartAnimation());
	}

	/// <summary>
	/// Given a user-info result, it clears the skip key and loads the home scene. It copies gold
	/// and free diamonds into the global user info, marks the tutorial as ended and destroys the
	/// tutorial state manager's object.
	/// </summary>
	private static void OnSuccessSkipTutorial(Burst.Shared.Dto.User.UserInfoDto result)
	{
		PlayerPrefs.DeleteKey("fbSP.RH%eEek@#6#");

		SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
		SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Gold = result.Gold;
		SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.FreeDiamond = result.FreeDiamond;
		SingletonMonoBehaviour<GlobalObject>.Instance.TutorialUser.TutorialStatus = TutorialState.End;
		Destroy(SingletonMonoBehaviour<TutorialStateManager>.Instance.gameObject);
	}

	private void OnFailSkipTutorial(System.Exception ex)
	{
		// Passes the error to ApiUtil.OnFail together with SkipTutorial as the action to run from
		// there.
		ApiUtil.OnFail(ex, SkipTutorial, false, false, null, null);
	}
}
