using LTNet;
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

    [Fact]
    public void AToasterShowsItsMessageAmongTheDialogsAndGoesAwayByItself()
    {
        EngineLoop.Reset();
        new GameObject("UI").AddComponent<SVUIManager>();

        new AlnoLor.FamilyCreationResponse().Deserialize(new DataStream(new byte[] { 0 }));

        InfoToaster toaster = InfoToaster.Instance;
        Assert.NotNull(toaster);
        Assert.Contains("123", toaster.label.text);
        Assert.Same(SVUIManager.Instance.dialogRoot, toaster.transform.parent);
        for (int i = 0; i < 10; i++) EngineLoop.Frame(0.1f);
        Assert.Same(toaster, InfoToaster.Instance);
        for (int i = 0; i < 10; i++) EngineLoop.Frame(0.1f);
        Assert.Null(InfoToaster.Instance);
        Assert.Empty(SVUIManager.Instance.dialogRoot.GetComponentsInChildren<InfoToaster>(true));
    }
}
