using UnityEngine.UI;
using UnityEngine;

/**
 * This script is used to display the current session status on the screen.
 */
public class SessionStatusText : MonoBehaviour
{
    // The displayed text.
    public Text sessionStatusText;

    // Update is called once per frame
    void Update()
    {
        // Polled every frame, so the label follows status changes without an event listener.
        this.sessionStatusText.text = "Session Status: " + RakutenReward.GetInstance().GetStatus();
    }
}
