using UnityEngine.SceneManagement;
using UnityEngine;

/**
 * This script handles event and calls to the related methods on the control board.
 */
public class EventHandler : MonoBehaviour
{
    public void OnClickPortal()
    {
        RakutenReward.GetInstance().OpenPortal();
    }

    /// <summary>
    /// "Missions" must match a scene name in the build settings, or the load fails.
    /// </summary>
    public void OnClickMissionList()
    {
        // Open the built-in mission list scene.
        SceneManager.LoadScene("Missions");
    }

    public void OnClickSessionStatus()
    {
        // Display the current session status.
        RakutenRewardStatus status = RakutenReward.GetInstance().GetStatus();
        // The status is concatenated, so the toast shows its ToString text.
        ToastUtil.Toast(this, "Status: " + status);
    }
    public void OnClickUnclaimedCount()
    {
        // Display the current unclaimedCount value.
        int unclaimedCount = RakutenReward.GetInstance().GetUnclaimedCount();
        ToastUtil.Toast(this, "Unclaimed count: " + unclaimedCount);
    }

    public void OnClickCurrentPoint()
    {
        // Display the current point value.
        int point = RakutenReward.GetInstance().GetPoint();
        ToastUtil.Toast(this, "Current Point: " + point);
    }

    public void OnClickSigninStatus()
    {
        // Display the current signin status.
        if (RakutenReward.GetInstance().IsSignin())
        {
            ToastUtil.Toast(this, "Signin Status: True");
        }
        else
        {
            ToastUtil.Toast(this, "Signin Status: False");
        }
    }

    public void OnClickRewardFeature()
    {
        // Display the current reward feature (opt-out setting) value.
        if (RakutenReward.GetInstance().IsOptedOut())
        {
            ToastUtil.Toast(this, "Reward Feature: Disabled");
        }
        else
        {
            ToastUtil.Toast(this, "Reward Feature: Enabled");
        }
    }

    public void OnClickRewardUI()
    {
        // Display the current reward UI (notification) value.
        if (RakutenReward.GetInstance().IsUIEnabled())
        {
            ToastUtil.Toast(this, "Reward UI: Enabled");
        }
        else
        {
            ToastUtil.Toast(this, "Reward UI: Disabled");
        }
    }

    /// <summary>
    /// The new value is the opposite of the SDK's current flag, so each click toggles
    /// notifications.
    /// </summary>
    public void OnClickNotificationSwitch()
    {
        // Update the current UI (notification) value.
        if (RakutenReward.GetInstance().IsUIEnabled())
        {
            // With UI off, MissionList logs instead of showing the custom notification.
            RakutenReward.GetInstance().SetUIEnabled(false);
            ToastUtil.Toast(this, "Disabled Notification UI.");
        }
        else
        {
            RakutenReward.GetInstance().SetUIEnabled(true);
            ToastUtil.Toast(this, "Enabled Notification UI.");
        }
    }

    public void OnClickSDKVersion()
    {
        // Display the SDK version.
        string sdkVersion = RakutenReward.GetInstance().GetVersion();
        ToastUtil.Toast(this, "Version: " + sdkVersion);
    }
    
    public void OnClickSignin()
    {
        RakutenReward.GetInstance().OpenSignin();
    }

    /// <summary>
    /// "Main" must match a scene name in the build settings.
    /// </summary>
    public void OnClickBackButton()
    {
        SceneManager.LoadScene("Main");
    }
}
