/*
 * Builds one main-quest stage entry in the list. SetData wires the tap to the manager's stage
 * selection, sets the title and the NEW or CLEAR state from the manager's stage progress list, and
 * starts an asynchronous banner load with the loading images shown. The load fills
 * _assetBundleStruct through its out parameter, and OnDestroy uses that stored path to unload the
 * banner bundle.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Quest;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Quest;
using UniRx;
using JetBrains.Annotations;
using System.Linq;

public class MainQuestSelectPrefabController : MonoBehaviour
{
    public GameObject LoadingImages;

    public Button SelfButton;

    public Image BannerIcon;

    public Text Title;

    public Text State;

    public Animator SelfAnimator;
    
    private AssetBundleStruct _assetBundleStruct;

    /// <summary>
    /// The loading images stay hidden until SetData starts a banner load.
    /// </summary>
    private void Awake() => LoadingImages.SetActive(false);

    /// <summary>
    /// Shows the stage with its banner and its state: NEW without progress, CLEAR once cleared.
    /// A tap opens the stage's areas.
    /// </summary>
    public void SetData(StageMasterDto stageMaster)
    {
        SelfButton.OnClickResistOverlapAction(() => SingletonMonoBehaviour<QuestSelectManager>.Instance.OnSelectMainQuestStage(stageMaster));
        Title.text = stageMaster.Name;

        var progresses = SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestSelectApi.QuestSelectDto.UserStageProgressDtos;
        // A missing progress list is treated the same as no progress for this stage, so the entry
        // shows NEW.
        var progress = progresses == null ? null : progresses.FirstOrDefault(x => x.StageId == stageMaster.StageId);
        if (progress == null)
        {
            State.text = "NEW";
            State.color = Color.yellow;
            // The Badge animator flag is only ever set to true here and is not reset in the other
            // branch.
            SelfAnimator.SetBool("Badge", true);
        }
        else
        {
            // A stage with progress that is not yet cleared shows empty text, still coloured cyan.
            State.text = progress.IsClear ? "CLEAR" : string.Empty;
            State.color = Color.cyan;
        }

        LoadingImages.SetActive(true);
        AssetBundlePath.GetMainQuestBannerObservable(stageMaster.BannerId, out _assetBundleStruct)
            .Subscribe(x =>
            {
                // UnityEngine.Object's bool conversion is false once the Image is destroyed, so a
                // late sprite does nothing; AddTo(this) also ends the subscription when this
                // object is destroyed.
                if (!BannerIcon) return;
                LoadingImages.SetActive(false);
                BannerIcon.sprite = x;
                BannerIcon.enabled = true;
            }, ex => { BannerIcon.enabled = false; })
            .AddTo(this);
    }

    private void OnDestroy() => AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
}
