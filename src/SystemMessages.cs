/*
 * Queues on-screen system messages and spawns at most one per frame, and only while the message
 * parent has three or fewer children. The Add methods enqueue a TempMessage unless its text equals
 * the message shown within the last second. Update drains the queue through ProcessMessages.
 * DoMessage then instantiates the prefab as the parent's last child and gives it the colour stored
 * in Database under the type's name. Each spawned SystemMessage removes itself, which frees a slot
 * for the next queued message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SystemMessages : MonoBehaviour
{
    public GameObject SystemMessagePrefab;
    public Transform messagesParent;

    public struct TempMessage
    {
        public string message;
        public MessageType messageType;
    }

    public enum MessageType
    {
        success,
        error,
        warning,
        info
    }

    public Queue<TempMessage> tempMessages = new Queue<TempMessage>();

    /// <summary>
    /// Text of the most recently spawned message, kept for one second so repeats of it are
    /// rejected.
    /// </summary>
    private string lastProcessedString;
    private float cooldown;

    private void Update()
    {
        ProcessMessages();
    }

    private void ProcessMessages()
    {
        // Up to four messages can be visible, because a fourth spawns while three exist; later
        // ones wait until a visible one destroys itself.
        if (messagesParent.transform.childCount <= 3 && tempMessages.Count > 0)
        {
            var m = tempMessages.Peek();
            DoMessage(m);
            lastProcessedString = m.message;
            // Starts the one-second window during which the Add methods drop this same text.
            cooldown = 1;
            tempMessages.Dequeue();
        }

        if(cooldown > 0)
        {
            cooldown -= Time.deltaTime;

            if(cooldown <= 0)
            {
                // After the window ends, the same text can be queued again.
                lastProcessedString = string.Empty;
            }
        }
    }

    /// <summary>
    /// Routes to the typed Add method; a value outside the four cases matches no branch and is
    /// dropped.
    /// </summary>
    public void AddMessage(string message, MessageType type = MessageType.info)
    {
        switch (type)
        {
            case MessageType.error:
                AddErrorMessage(message);
                break;
            case MessageType.success:
                AddSuccessMessage(message);
                break;
            case MessageType.warning:
                AddWarningMessage(message);
                break;
            case MessageType.info:
                AddInfoMessage(message);
                break;
        }
    }

    public void AddInfoMessage(string text)
    {
        // Compares only with the last spawned text, so an identical message already waiting in the
        // queue is still enqueued again.
        if (lastProcessedString == text)
        {
            return;
        }

        TempMessage tm = new TempMessage { message = text, messageType = MessageType.info };
        tempMessages.Enqueue(tm);
    }

    public void AddWarningMessage(string text)
    {
        if (lastProcessedString == text)
        {
            return;
        }

        TempMessage tm = new TempMessage { message = text, messageType = MessageType.warning };
        tempMessages.Enqueue(tm);
    }

    public void AddErrorMessage(string text)
    {
        if (lastProcessedString == text)
        {
            return;
        }

        TempMessage tm = new TempMessage { message = text, messageType = MessageType.error };
        tempMessages.Enqueue(tm);
    }

    public void AddSuccessMessage(string text)
    {
        if (lastProcessedString == text)
        {
            return;
        }

        TempMessage tm = new TempMessage { message = text, messageType = MessageType.success };
        tempMessages.Enqueue(tm);
    }

    private void DoMessage(TempMessage msg)
    {
        // The lookup key is the enum name, for example "warning" for MessageType.warning.
        Color c = Database.Colors.systemMessages.GetColor(msg.messageType.ToString());
        var go = Instantiate(SystemMessagePrefab);
        go.transform.SetParent(messagesParent);
        go.transform.localScale = Vector3.one;

        // Puts the new message after every existing child in the parent's order.
        go.transform.SetSiblingIndex(messagesParent.childCount - 1);

        go.GetComponent<SystemMessage>().Initialize(c, msg.message);
    }

    public void MsgTest1()
    {
        AddWarningMessage("Not enought gold");
    }

    public void MsgTest2()
    {
        // A new GUID never equals the last processed text, so each call queues a message.
        AddWarningMessage(System.Guid.NewGuid().ToString());
    }
}
