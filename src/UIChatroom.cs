/*
 * Hosts the lobby chat panel: it resizes the panel through four heights and feeds messages from
 * the room manager into the chat list. Messages that arrive while the list is hidden, or before
 * its data exists, are queued and then flushed two frames after enabling. After a resize or a
 * flush the list scrolls to its last entry. A live message scrolls it only when the list is not
 * being dragged or moved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIChatroom : MonoBehaviour
{
    public GameObject chatListVisual;
    public ChatListAdapter chatAdapter;

    public Sprite goDown;
    public Sprite goUp;
    public UnityEngine.UI.Image ChatResizeBackground;

    void Awake()
    {
        chatSize = 1;
        SetSize();
    }

    public void ToggleChatFromUI()
    {
        // The size steps through 1, 2, 3, 0 and back to 1.
        chatSize++;
        if (chatSize >= 4)
        {
            chatSize = 0;
        }

        SetSize();
    }

    void SetSize()
    {
        RectTransform rect = GetComponent<RectTransform>();

        Vector2 size = rect.sizeDelta;

        float minScale = 0.2f;
        float maxScale = 0.61f;

        // Only the top anchor moves, between 0.2 and 0.61 of the parent. Example: size 1 gives 0.2
        // + 0.41 × 0.33 ≈ 0.335, and size 2 gives about 0.471.
        switch (chatSize)
        {
            case 0:
                Vector2 am = rect.anchorMax;
                am.y = minScale;
                rect.anchorMax = am;
                break;
            case 1:
                Vector2 am1 = rect.anchorMax;
                am1.y = Mathf.Lerp(minScale, maxScale, 0.33f);
                rect.anchorMax = am1;
                break;
            case 2:
                Vector2 am2 = rect.anchorMax;
                am2.y = Mathf.Lerp(minScale, maxScale, 0.66f);
                rect.anchorMax = am2;
                break;
            case 3:
                Vector2 am3 = rect.anchorMax;
                am3.y = maxScale;
                rect.anchorMax = am3;
                break;
        }


        // Only the largest size shows the down sprite.
        ChatResizeBackground.sprite = chatSize >= 3 ? goDown : goUp;

        GetComponent<RectTransform>().sizeDelta = size;

        if (chatAdapter != null)
        {
            if (chatAdapter.Data != null)
            {
                // The scroll to the last message waits 0.05 seconds after the anchor change.
                LeanTween.delayedCall(0.05f, () =>
                {
                    chatAdapter.SmoothScrollTo(chatAdapter.Data.Count-1, 0.03f, 0, 0);
                });
            }
        }
    }

    void OnEnable()
    {
        RoomManager.NewChatMessage += OnChatMessageAdded;
        StartCoroutine(DelayedActivate());
    }

    void OnDisable()
    {
        RoomManager.NewChatMessage -= OnChatMessageAdded;
    }

    IEnumerator DelayedActivate()
    {
        yield return new WaitForEndOfFrame();

        yield return new WaitForEndOfFrame();

        if (pendingItems.Count > 0)
        {
            // Pending messages are appended after any messages already in the list.
            int indexFromWhichToInsert = chatAdapter.Data == null || chatAdapter.Data.Count == 0 ? 0 : chatAdapter.Data.Count;

            chatAdapter.AddItemsAt(indexFromWhichToInsert, pendingItems);

            pendingItems.Clear();
        }

        chatAdapter.SmoothScrollTo(chatAdapter.Data.Count-1, 0.5f, 0, 0);
    }
    List<IncomingChatMessageWrapper> pendingItems = new List<IncomingChatMessageWrapper>();

    int chatSize = 1;

    void OnChatMessageAdded(IncomingChatMessageWrapper msg, bool fromHistory)
    {
        // Messages starting with a slash are never shown.
        if (msg.message.StartsWith("/"))
        {
            return;
        }

        if (chatListVisual.gameObject.activeSelf && chatAdapter.Data != null)
        {
            List<IncomingChatMessageWrapper> newItems = new List<IncomingChatMessageWrapper>();
            newItems.Add(msg);

            chatAdapter.AddItemsAt(chatAdapter.Data.Count, newItems);

            // Auto-scroll happens only when the user is not dragging, no list animation is running
            // and the vertical velocity is not positive; otherwise the reading position is kept.
            if (!chatAdapter.IsDragging && !chatAdapter.IsAnyAnimationRunning() && chatAdapter.Velocity.y <= 0)
            {
                chatAdapter.SmoothScrollTo(chatAdapter.Data.Count - 1, 0.5f, 0, 0);
            }
        }
        else
        {
            pendingItems.Add(msg);
        }
    }
}
