/// <summary>
/// A player avatar as rewards see it: the avatar config (UserIcon) whose lock is the avatar's
/// inventory flag.
/// </summary>
public class Icon
{
    private readonly UserIcon userIcon;

    public Icon(UserIcon userIcon)
    {
        this.userIcon = userIcon;
    }

    public int id
    {
        get { return userIcon.id; }
    }

    public bool IsLock
    {
        get { return !userIcon.unlock; }
        set { userIcon.unlock = !value; }
    }
}
