/*
 * Base view model for a chat tile. Initialize takes the first model when it is an
 * AllianceChatMessage, records whether the local player sent it, and exposes the sender name and a
 * relative post time. Subclasses supply MessageText.
 */
using Legacy.Wellezo.Zdk.ZLocalization;
using System;


public abstract class BeachClubBaseChatTile : ViewModelBase
{
    protected AllianceChatMessage _message;
    private bool _fromSelf;
    protected BeachClubChatContents _parentChatPanel;

    public AllianceChatMessage Message
    {
        get{ return _message; } 
    }

    public bool FromSelf
    {
        get { return _fromSelf; }
    }

    public string PlayerName
    {
        // With no message, a localized unknown-player text is shown.
        get { return _message != null ? _message.PlayerName : ZLoc.T("Dialogs", "UnknownPlayer"); }
    }

    public string Time
    {
        get 
        {
            string time = string.Empty;
            if( _message != null )
            {
                // CreationTime is read as seconds since the Unix epoch. For example, 60 seconds
                // becomes 600,000,000 ticks.
                long unixTicks = (long)_message.CreationTime * TimeSpan.TicksPerSecond;
                TimeSpan timeFromUnixStart = new TimeSpan(unixTicks);
                DateTime unixTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc) + timeFromUnixStart;

                DateTime postTime = unixTime.ToLocalTime();                
                DateTime currentTime = SVDateTime.Now;
                TimeSpan timePassed = currentTime - postTime;
                int timePassedSeconds = (int)timePassed.TotalSeconds;

                // A message 60 seconds old or newer gets an empty time. An older one, for example
                // 90 seconds, is formatted as relative time.
                if(timePassedSeconds > 60)
                {
                    time = Legacy.Wellezo.Zdk.ZLocalization.LocaleFormatter.formatRelativeTime(timePassedSeconds, "%mhdy", 1);    
                }
            }
            return time;
        }
    }

    public abstract string MessageText { get; }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        if (models != null && models.Length > 0 && models[0] is AllianceChatMessage)
        {
            SetMessage(models[0] as AllianceChatMessage);
        }
        // The parent is stored after the message, and all property notifications fire once both
        // are set.
        _parentChatPanel = parent as BeachClubChatContents;
        NotifyAllPropertiesChanged();
    }

    protected virtual void SetMessage(AllianceChatMessage message)
    {
        _message = message;
        _fromSelf = _message.FromPlayerId == WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);
        // A message counts as from self only when the sender id matches the player and it is not
        // flagged FromCS.
        _fromSelf = _fromSelf && !_message.FromCS;
        NotifyPropertyChanged("FromSelf");
    }
}
