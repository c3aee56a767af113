using UnityEngine.UI;
using UnityEngine;

/**
 * This script is used to display a notification message when a custom mission is triggered.
 * The notification is a canvas object whose message text is set when shown.
 * */
public class CustomNotification : MonoBehaviour
{

    // Canvas object in the context. This object will be displayed when a custom mission is triggered.
    public Canvas customNotificationCanvas;

    // Message text object in the context. This object will be updated with the given message.
    public Text customMissionText;

    // Use this for initialization
    void Start()
    {
        // Make sure the script will not be destroyed when loading a new scene.
        DontDestroyOnLoad(this);

        // Set the custom notification as not viewable by default.
        if (this.customNotificationCanvas != null)
        {
            // Without a canvas the notification is never shown, and Show and Hide do nothing.
            this.customNotificationCanvas.enabled = false;
        }
    }

    // This method will be called to set the custom notification.
    public void ShowCustomNotification(string text)
    {
        if (this.customNotificationCanvas != null)
        {
            this.customNotificationCanvas.enabled = true;
            // customMissionText is only touched when the canvas is set, so it must be assigned
            // whenever the canvas is.
            this.customMissionText.text = text;
        }
    }

    // This method will be called to reset the custom notification.
    public void HideCustomNotification()
    {
        if (this.customNotificationCanvas != null)
        {
            this.customNotificationCanvas.enabled = false;
        }
    }
}
