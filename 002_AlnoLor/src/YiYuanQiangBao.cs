using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One lucky-draw round (UI module 0x37): num of maxNum shares taken.
/// </summary>
public class QiangBaoInfo
{
    public int id;
    public string uuid;
    public int num;
    public int maxNum;
    public byte status;
}

/// <summary>
/// One of the player's draws (UI module 0x38); win is 1 when it won.
/// </summary>
public class QiangBaoRecord
{
    public string uuid;
    public byte status;
    public byte win;
    public int num;
    public int id;
}

/// <summary>
/// The lucky-draw page: the open rounds (kept while the page is closed) and the player's records.
/// </summary>
public class YiYuanQiangBao : MonoBehaviour
{
    public static YiYuanQiangBao Instance;

    public static List<QiangBaoInfo> qiangBaoInfo = new List<QiangBaoInfo>();

    public List<QiangBaoRecord> records = new List<QiangBaoRecord>();
    public UILabel contentLabel;

    void Awake()
    {
        Instance = this;
    }

    public void UpdateContent()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (QiangBaoInfo info in qiangBaoInfo)
        {
            sb.Append(info.id).Append(' ').Append(info.num).Append('/').Append(info.maxNum).Append('\n');
        }
        contentLabel.text = sb.ToString();
    }

    public void AddRecordContent(QiangBaoRecord record)
    {
        records.Add(record);
    }

    /// <summary>
    /// Marks the record of a round as settled or not.
    /// </summary>
    public void UpdateRecordItem(string uuid, bool status)
    {
        QiangBaoRecord record = records.Find(v => v.uuid == uuid);
        if (record != null)
        {
            record.status = (byte)(status ? 1 : 0);
        }
    }
}
