using System.Collections.Generic;
using UnityEngine;

/**
 * This script does the setup check for the Reward instance and sets up the required listeners.
 */
public class Main : MonoBehaviour
{
    // Initialize the Reward instance.
    void Start()
    {
        // Called only to create the shared instance before any button uses it.
        RakutenReward.GetInstance();
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable stops the static events from calling this
    /// object while it is disabled or destroyed.
    /// </summary>
    void OnEnable()
    {   
        // Add an event listener to monitor user information changes.
        RakutenRewardEventListener.NotifyUserInfoChanged += NotifyUserInfoChanged;
        // Add an event listener to monitor status changes.
        RakutenRewardEventListener.NotifyStateChanged += NotifyStateChanged;
    }

    void OnDisable()
    {
        // Remove the event listeners.
        RakutenRewardEventListener.NotifyUserInfoChanged -= NotifyUserInfoChanged;
        RakutenRewardEventListener.NotifyStateChanged -= NotifyStateChanged;
    }

    /// <summary>
    /// Any user info change triggers a mission list refresh.
    /// </summary>
    private void NotifyUserInfoChanged(IDictionary<string, object> userInfo)
    {
        // Call SDK to update the mission list when notified about user information changes.
        RakutenReward.GetInstance().UpdateMissionList();
    }

    private void NotifyStateChanged(RakutenRewardStatus status)
    {
        // When the Reward state changes.
        Debug.Log("# Status changed: " + status);
    }
}
