using UnityEngine;
using Xunit;

[Collection("engine")]
public class UiTests
{
    [Fact]
    public void LanguageTableGivesTheTextOfAKeyInALanguage()
    {
        LanguageConfManager table = LanguageConfManager.Instance;
        Assert.Equal("确定", table.GetStrByLanguage("OK", SystemLanguage.Chinese));
        Assert.Equal("Not enough {0}", table.GetStrByLanguage("ZXNotEnouth", SystemLanguage.English));
        // A language the table has no column for takes the English text; an unknown key shows as it is.
        Assert.Equal("Cancel", table.GetStrByLanguage("XCancel", SystemLanguage.Korean));
        Assert.Equal("NoSuchKey", table.GetLanguageStrByKey("NoSuchKey"));
    }
}
