/*
 * When enabled, refreshes each analytics text and shows the platform button only for an
 * authenticated platform user.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UserAnalyticsManager : MonoBehaviour
{
    public TextForUserAnalytics[] Targets;
    public Button BtnPlatform;
    private void OnEnable()
    {
        Targets.ToList().ForEach((t) => {
            // Null entries in Targets are skipped.
            if (t != null) t.SetValue();
        });

        BtnPlatform.gameObject.SetActive(UserData.IsEnablePlatformLogin() && Social.Active.localUser.authenticated);
    }

    public void OnClickOpenPlatform()
    {
        UserData.OpenPlatformAchivement();
    }
}
