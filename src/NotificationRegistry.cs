using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sequence of pending notifications (a finished daily quest, a creature ready to upgrade,
/// ...), each kept under its key and the id of what it is about. It is not saved.
/// </summary>
public class NotificationRegistry : MonoBehaviour
{
    public static NotificationRegistry Instance { get; private set; }

    public bool didScheduleCombatNotification;

    [System.Serializable]
    public class Notification
    {
        public string key;
        public int group;
        public int amount;
        public string id;
    }

    public List<Notification> sequence = new List<Notification>();

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// With unique set, a notification already in the sequence for this key and id is not added
    /// again.
    /// </summary>
    public void AddToSequence(string key, int group, int amount, string id, bool unique = true)
    {
        if (unique && sequence.Exists(find => find.key == key && find.id == id))
        {
            return;
        }

        sequence.Add(new Notification() { key = key, group = group, amount = amount, id = id });
    }

    /// <summary>
    /// An amount of -1 or an empty id matches every notification of the key.
    /// </summary>
    public void RemoveFromSequence(string key, int group, int amount, string id)
    {
        sequence.RemoveAll(find => find.key == key && find.group == group
            && (amount == -1 || find.amount == amount)
            && (string.IsNullOrEmpty(id) || find.id == id));
    }
}
