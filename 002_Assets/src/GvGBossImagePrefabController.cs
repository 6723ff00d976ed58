/*
 * Shows a sanctuary's boss card. SetImage writes the sanctuary name and a fixed three-line
 * description at once, then shows the loading images until the boss sprite loaded through
 * AssetBundlePath arrives and is put into Image. The load call also writes a bundle handle into
 * _assetBundleStruct, and OnDestroy uses it to unload that bundle when the card goes away.
 */
using Assets.Scripts.AssetBundles;
using static Burst.Shared.Common.AppCode;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GvGBossImagePrefabController : MonoBehaviour
{
    public GameObject LoadingImages;

    public Image Image;

    public Text SanctuaryText;

    public Text DescriptionText;

    private AssetBundleStruct _assetBundleStruct;

    /// <summary>
    /// Keyed by sanctuary type, and each entry joins three lines with Environment.NewLine. A type
    /// missing from this table makes SetImage throw KeyNotFoundException before any loading starts.
    /// </summary>
    private static readonly Dictionary<GvGSanctuaryType, string> DescriptionDict = new Dictionary<GvGSanctuaryType, string>() {
        {
            GvGSanctuaryType.光の聖域,
            string.Join(Environment.NewLine, "シャイナー率いる閃光の守護騎士団。", "攻守ともに優れ、", "聖なる光の力で暗黒を打ち払う。")
        },
        {
            GvGSanctuaryType.闇の聖域,
            string.Join(Environment.NewLine, "ダークライド率いる暗黒の守護騎士団。", "影の世界に生き、", "全てを飲み込む漆黒の闇をもたらす。")
        },
        {
            GvGSanctuaryType.木の聖域,
            string.Join(Environment.NewLine, "フォレスティ率いる緑風の守護騎士団。", "大地に根付く精霊の力を味方に、", "絶大なる癒しの力で戦場を生き抜く。")
        },
        {
            GvGSanctuaryType.水の聖域,
            string.Join(Environment.NewLine, "スプレッド率いる奔流の守護騎士団。", "狙撃のスペシャリストで構成され、", "激流の様に剛弾を浴びせる。")
        },
        {
            GvGSanctuaryType.火の聖域,
            string.Join(Environment.NewLine, "ヒノマル率いる炎火の守護騎士団。", "静かに燃える闘争心を持ち、己が正義の下、", "不忠の輩に天誅を下す。")
        },
        {
            GvGSanctuaryType.無の聖域,
            string.Join(Environment.NewLine, "アイアンボルト率いる鋼の守護騎士団。", "鉄の様に硬い心を持ち、", "聖域を脅かす者に裁きの鉄槌を与える。")
        },
    };

    /// <summary>
    /// 聖域のボスの画像、聖域名と説明を表示する
    /// </summary>
    public void SetImage(GvGSanctuaryType sanctuaryType)
    {
        SanctuaryText.text = sanctuaryType.ToString();
        DescriptionText.text = DescriptionDict[sanctuaryType];

        LoadingImages.SetActive(true);
        // AddTo(this) ties the subscription to this component, so it is disposed when the object
        // is destroyed and the callback no longer runs.
        AssetBundlePath.GetGvGBossObservable(sanctuaryType, out _assetBundleStruct)
            .Subscribe(x =>
            {
                LoadingImages.SetActive(false);
                // Image is a Unity object, so this check also catches an Image that was destroyed
                // while its reference is still set.
                if (!Image) return;
                Image.sprite = x;
            }, ex => { })
            .AddTo(this);
    }

    private void OnDestroy()
    {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false);
    }
}
