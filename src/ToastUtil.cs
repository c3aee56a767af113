using UnityEngine;

/**
 * Shows a short message. There is no device toast here, so the message goes to the log.
 */
public static class ToastUtil
{
    public static void Toast(MonoBehaviour context, string message)
    {
        Debug.Log("Toast: " + message);
    }
}
