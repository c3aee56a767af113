using UnityEngine.UI;
using UnityEngine;

/**
 * This script is used to display the current unclaimed count on the screen.
 */
public class UnclaimedCountText : MonoBehaviour
{
    // The displayed text.
    public Text unclaimedCountText;

    // Update is called once per frame
    void Update()
    {
        // Read every frame, so the label follows the SDK count without subscribing to change
        // events.
        this.unclaimedCountText.text = "Unclaimed Count: " + RakutenReward.GetInstance().GetUnclaimedCount().ToString();
    }
}
