/*
 * Checks that LtLog.Info, read from captured standard error, prints only tags on its list plus
 * untagged messages, and that Unix seconds convert to whole-second local times.
 */
using System;
using System.IO;
using Xunit;

public class LtLogTests
{
    [Fact]
    public void InfoPrintsOnlyListedTags()
    {
        var err = Console.Error;
        var sw = new StringWriter();
        // Console.Error is swapped for a StringWriter, and the finally block restores it, so a
        // throwing call cannot leave later output going into this writer.
        Console.SetError(sw);
        try
        {
            LtLog.Info("net", "connected");
            // "shop" is not one of the printed tags, so "hidden" must not appear; the one-argument
            // call below carries no tag and does print.
            LtLog.Info("shop", "hidden");
            LtLog.Info("untagged");
        }
        finally { Console.SetError(err); }
        var text = sw.ToString();
        Assert.Contains("[net]", text);
        Assert.Contains("connected", text);
        Assert.DoesNotContain("hidden", text);
        Assert.Contains("untagged", text);
    }

    [Fact]
    public void UnixTimeRoundTripsToLocalTimeInWholeSeconds()
    {
        long now = LtLog.CurrentUnix();
        var local = LtLog.ToLocalDateTime(now);
        Assert.Equal(0, local.Millisecond);
        Assert.InRange((DateTime.Now - local).TotalSeconds, -1, 2);
        // Zero converts to the Unix epoch shown in local time.
        Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime(), LtLog.ToLocalDateTime(0));
    }
}
