/*
 * Push notification setting element bound to one UserPushNotificationConfigDto. Start polls until
 * Set has supplied the DTO, then builds toggles from NotificationEnabled. A user change is written
 * straight back into that same DTO instance.
 */
using Assets.Scripts.Core;
using Burst.Shared.Dto.User;
using System.Collections;

/// <summary>
/// 設定の要素のプレハブコントローラー
/// </summary>
public class SettingsTogglePrefabController : AbstractSettingsTogglePrefabController
{
    // ReSharper disable once InconsistentNaming
    public UserPushNotificationConfigDto ConfigDto;

    private IEnumerator Start()
    {
        while (ConfigDto == null)
        {
            yield return null;
        }

        yield return StartCoroutine(Initialize(ConfigDto.NotificationEnabled));
    }

    protected override void ChangeEnabled(bool isEnabled)
    {
        ConfigDto.NotificationEnabled = isEnabled;
    }

    public void Set(UserPushNotificationConfigDto data)
    {
        ConfigDto = data;
        // An unnamed category deactivates this element.
        SetCategoryName(ClientConst.PushNotificationNames, data.Category);
    }
}
