using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/**
 * This script handles the event listeners on the system mission list scene.
 */
public class MissionList : MonoBehaviour
{

    // This variable is used to record the custom achievement data until claiming.
    public IAchievementData customAchievementData;

    // Use this for initialization
    void Start()
    {
        // Make sure the script will not be destroyed when loading a new scene.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// This object survives scene loads, so these listeners stay attached until it is disabled.
    /// </summary>
    void OnEnable()
    {
        // Add some new event listeners.
        RakutenRewardEventListener.NotifyStateChanged += NotifyStateChanged;
        RakutenRewardEventListener.NotifyUserInfoChanged += NotifyUserInfoChanged;
        RakutenRewardEventListener.NotifyAchievement += NotifyAchievement;
    }

    void OnDisable()
    {
        // Remove the existing event listeners.
        RakutenRewardEventListener.NotifyStateChanged -= NotifyStateChanged;
        RakutenRewardEventListener.NotifyUserInfoChanged -= NotifyUserInfoChanged;
        RakutenRewardEventListener.NotifyAchievement -= NotifyAchievement;
    }

    private void NotifyStateChanged(RakutenRewardStatus status)
    {
        // When the Reward state changes.
        Debug.Log("# Status changed.");
    }

    /// <summary>
    /// Expects userInfo to hold "unclaimedCount". A missing key or a non-integer value throws.
    /// </summary>
    private void NotifyUserInfoChanged(IDictionary<string, object> userInfo)
    {
        // When the user information changes.
        int unclaimedCount = int.Parse(userInfo["unclaimedCount"].ToString());
        Debug.Log("# unclaimedCount: " + unclaimedCount);
    }

    /// <summary>
    /// Only custom missions are stored for claiming, and a new custom achievement replaces any
    /// earlier one.
    /// </summary>
    private void NotifyAchievement(IAchievementData achievementData)
    {
        // When mission accomplished.
        if (achievementData.GetIsCustom())
        {
            // Custom mission.
            // Record the achievementData for later use.
            customAchievementData = achievementData;

            // Show the example notification on the current screen if the UI option is enabled.
            if (RakutenReward.GetInstance().IsUIEnabled())
            {
                // For example, a name of "Daily" with 10 points shows "Daily: 10 point".
                string message = achievementData.GetName() + ": " + achievementData.GetPoint() + " point";
                // CustomNotification must be on the same GameObject as this component.
                gameObject.GetComponent<CustomNotification>().ShowCustomNotification(message);
            }
            else
            {
                // The achievement is still recorded with UI disabled, so ClaimHandler can claim it
                // later.
                Debug.Log("# UI is disabled.");
            }
        }
        else
        {
            // System or server mission.
            ToastUtil.Toast(this, "Mission achieved.");
        }
    }
}
