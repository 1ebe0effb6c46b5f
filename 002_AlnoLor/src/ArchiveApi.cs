using System;

/// <summary>
/// The player's cloud save (role and market record) and a look at another player's.
/// </summary>
public class ArchiveApi : WebApi
{
    public static readonly ArchiveApi Instance = new ArchiveApi();

    public void SetArchiveNew(string datas, Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.UploadUserInfo, callback, "data", datas);
    }

    public void GetTargetArchive(string id, string archiveType, Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.DownloadUserInfo, callback, "targetId", id, "archive_type", archiveType);
    }
}
