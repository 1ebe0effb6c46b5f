using System;

/// <summary>
/// The player's award mails, and the heartbeat that gives the server's time.
/// </summary>
public class MailApi : WebApi
{
    public static readonly MailApi Instance = new MailApi();

    public void GetMails(Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Mail_GetMails, callback);
    }

    public void RmMail(string mailIds, Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Mail_RemoveMail, callback, "mailIds", mailIds);
    }

    public void Heart(Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Heart_HeartBeat, callback);
    }
}
