/// <summary>The user blob's way to the server: the player's info with the blob as its memory.</summary>
public partial class SVGameManager
{
    partial void SendUserBlobToServer()
    {
        SocialNet.SendUserInfo();
    }
}
