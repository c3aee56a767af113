using UnityEngine;

/**
 * This script handles the Claim button click event in the system Custom Notification (see CustomNotification.cs)
 */
public class ClaimHandler : MonoBehaviour
{

    // Link object for the notification script.
    public GameObject gameObject;
    
    /// <summary>
    /// Hides the notification, then claims the achievement stored by MissionList. Both components
    /// must be on the linked gameObject.
    /// </summary>
    public void OnClickClaim()
    {
        gameObject.GetComponent<CustomNotification>().HideCustomNotification();
        RakutenReward.GetInstance().Claim(gameObject.GetComponent<MissionList>().customAchievementData);
    }

    public void OnClickCancel()
    {
        // Reset the custom notification
        gameObject.GetComponent<CustomNotification>().HideCustomNotification();
    }
}
