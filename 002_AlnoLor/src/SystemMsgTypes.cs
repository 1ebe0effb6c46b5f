using UnityEngine;

/// <summary>
/// Mail types from the server (MailMsg.type). A Make mail's title carries a third field, a
/// language key that MsgStringBuild translates.
/// </summary>
public enum SMType
{
    Make = 2,
}

/// <summary>
/// Kind of a system message cell.
/// </summary>
public enum SysMsgType
{
    Work,
}

/// <summary>
/// One mail as the mailbox lists it: title is "languageKey|arg|..." and awardstr a JSON object of
/// reward key to amount.
/// </summary>
public class MessageAwardInfo
{
    public string id;
    public byte type;
    public string title;
    public string awardstr;
    public string time;
}

/// <summary>
/// One reward of a mail cell: its icon and amount.
/// </summary>
public class MsgItemGrid : MonoBehaviour
{
    public UISprite icon;
    public UILabel countLabel;

    public void Init(string key, int count)
    {
        icon.spriteName = key;
        countLabel.text = string.Format("X{0}", count);
    }
}
