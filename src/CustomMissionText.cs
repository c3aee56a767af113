using UnityEngine.UI;
using UnityEngine;

/**
 * This script is used to display the current custom mission on the screen.
 */
public class CustomMissionText : MonoBehaviour
{
    // The displayed text.
    public Text customMissionText;

    /// <summary>
    /// customMissionText must be assigned in the Inspector before this is called.
    /// </summary>
    public void showCustomMission(string text)
    {
        this.customMissionText.text = text;
    }
}
