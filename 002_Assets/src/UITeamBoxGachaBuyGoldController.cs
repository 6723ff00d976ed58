/*
 * Drives one team box gacha purchase button that costs 10,000 gold per draw. Set sets up a single
 * draw and SetMulti sets up as many as ten. Both cap the draws with GetExecCount and then refresh
 * the labels in SetView. OnClick checks gold again, creates a new execution ID and asks for
 * confirmation before calling ExecuteGacha.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.TeamBoxGacha;
using UnityEngine;
using UnityEngine.UI;

public partial class UITeamBoxGachaBuyGoldController : MonoBehaviour
{
    public Button Button;
    public Text ButtonText;
    public Text UseNumText;
    public bool IsRepeat;
    public bool IsButtonEnable;

    /// <summary>
    /// Total cost; e.g. _count 3 gives 30,000.
    /// </summary>
    private int UseNum => 10_000 * _count;

    private int _count;
    private string _executeId;

    private void Start()
    {
        Button.OnClickResistOverlapAction(OnClick);
    }

    public void Set(TeamBoxGachaDto data)
    {
        var remainingCount = GetExecCount(data);
        _count = 1;
        // Requires at least one possible draw.
        IsButtonEnable = remainingCount >= 1;
        SetView();
    }

    public void SetMulti(TeamBoxGachaDto data)
    {
        var execCount = GetExecCount(data);
        // With one or no possible draws the button still reads 10 draws but is disabled.
        if (execCount <= 1)
        {
            _count = 10;
            IsButtonEnable = false;
        }
        else
        {
            // Example: with 3 possible draws, _count is 3 and UseNum is 30,000.
            _count = execCount >= 10 ? 10 : execCount;
            IsButtonEnable = true;
        }
        SetView();
    }

    private int GetExecCount(TeamBoxGachaDto data)
    {
        // The draw count is the smallest of the items left in the box, the affordable draws and
        // the weekly remaining count; e.g. 25 items, 37,000 gold (3 draws) and 5 remaining give 3.
        var args = new[]
        {
            data.Items.Sum(x => x.Count),
            SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Gold / 10_000,
            data.RemainingExecCount
        }.ToList();

        return args.Min();
    }

    private void SetView()
    {
        if (!IsButtonEnable)
        {
            Button.GetComponent<CanvasGroup>().alpha = 0.5f;
            Button.interactable = false;
        }

        ButtonText.text = IsRepeat
            ? $"もう一度{_count}回ガチャる"
            : string.Join(Environment.NewLine, $"{_count}回", "ガチャる");

        if (UseNumText != null)
        {
            UseNumText.text = $"{UseNum}ゴルド";
        }
    }

    public void OnClick()
    {
        if (SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Gold >= UseNum)
        {
            // A fresh ID per confirmation prompt, kept in a field for ExecuteGacha to read.
            _executeId = Guid.NewGuid().ToString();
            NoticeManager.Instance.CreateNoticeShort($"チームBOXガチャ{_count}回", string.Join(Environment.NewLine,
                $"{UseNum}ゴルドを消費して",
                $"ガチャを引きますか？",
                $"（所持ゴルド：<color=yellow>{SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Gold}</color>）"),
                "ガチャる", ExecuteGacha, "キャンセル", null);
        }
        else
        {
            NoticeManager.Instance.CreateNoticeShort("ゴルド不足", string.Join(Environment.NewLine,
                $"ゴルドが不足しています。"),
                "OK", null, string.Empty, null, null, null);
        }
    }
}
