/*
 * Shows one notification at a time by overwriting the shared text: green for Success, yellow for
 * Warning.
 */
using TMPro;
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    // Singleton
    public static NotificationManager Instance;

    public enum NotificationType { Success, Warning }

    public TMP_Text notificationText;

    private void Awake()
    {
        Instance = this;
    }

    public void NewBasicNotification(string text, NotificationType type)
    {
        notificationText.text = text;
        notificationText.color = type == NotificationType.Success ? Color.green : Color.yellow;
    }
}
