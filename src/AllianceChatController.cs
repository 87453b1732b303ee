/*
 * Keeps one alliance chat conversation joined for a given conversation type, and raises a static
 * event when a join succeeds. Refresh is called repeatedly: it leaves the old conversation and
 * joins the one AllianceChatManager now reports. Busy makes it ignore calls while a join callback
 * is still outstanding.
 */
using System;
using Legacy.Wellezo.Zdk.ZLocalization;

public class AllianceChatController
{
    public static event Action<AllianceChatConversationType> ConversationChanged;

    public static void RaiseConversationChanged(AllianceChatConversationType type)
    {
        Action<AllianceChatConversationType> handler = ConversationChanged;
        if (handler != null)
        {
            handler(type);
        }
    }

    public AllianceChatController(AllianceChatConversationType conversationType)
    {
        ConversationType = conversationType;
    }

    public SVConversationInfo Conversation { get; private set; }

    public bool Busy { get; private set; }

    public bool Success { get; private set; }

    public AllianceChatConversationType ConversationType { get; private set; }

    public void Refresh(bool zoomDisconnected)
    {
        if (Busy)
        {
            return;
        }

        var desiredConversation = AllianceChatManager.GetConversation(ConversationType);
        // After a disconnect, even an unchanged conversation is rejoined. If a join fails,
        // Conversation stays null, so the next Refresh sees a mismatch and tries again.
        if (zoomDisconnected || Conversation != desiredConversation)
        {
            Success = false;
            if (Conversation != null)
            {
                Conversation.Unsubscribe();
                Conversation = null;
            }

            if (desiredConversation != null)
            {
                Busy = true;
                // Fetches up to 50 history messages. Busy is cleared in the callback whether or
                // not the join succeeded.
                desiredConversation.JoinAndFetchHistory(null, 50, success =>
                {
                    if (success)
                    {
                        Success = true;
                        Conversation = desiredConversation;
                        AllianceChatController.RaiseConversationChanged(this.ConversationType);
                    }

                    Busy = false;
                });
            }
        }
    }
}
