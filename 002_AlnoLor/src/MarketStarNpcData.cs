/// <summary>
/// Saved progress for one star: an unlock flag, a relationship level and xp, all starting locked at
/// zero.
/// </summary>
public class MarketStarNpcData
{
    public int id;
    public bool unlock;
    public int level;
    public int xp;

    public MarketStarNpcData(int id)
    {
        this.id = id;
        unlock = false;
        level = 0;
        xp = 0;
    }
}
