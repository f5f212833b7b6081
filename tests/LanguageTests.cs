/*
 * Checks how the plug-in chooses the language of its replies. Each host starts with a config text
 * and game command-line arguments, and the reply to "/tp list" on an empty store shows whether
 * Portuguese or English was picked. The last cases call LanguageManager and LanguageCodeNormalizer
 * directly.
 */
using TorreMex.UnrestrictedMineralPortals.Localization;
using UnityEngine;
using Xunit;

namespace Tests;

public sealed class LanguageTests : PluginTest
{
    private const string EmptyPortuguese = "Você ainda não possui marcadores.\nUse /tp create nomeMarcador para criar um.";
    private const string EmptyEnglish = "You do not have any markers yet.\nUse /tp create markerName to create one.";

    [Fact]
    public void TheConfiguredLanguageOverridesTheGames()
    {
        Assert.Equal(EmptyPortuguese, Start("[General]\nLanguage = pt_BR\n", "-language", "English").Run("/tp list"));
    }

    [Fact]
    public void AnUnsupportedValueFallsBackToTheGamesLanguage()
    {
        var host = Start("[General]\nLanguage = klingon\n", "-language", "Portuguese");
        Assert.Contains("Unsupported configured language \"klingon\". Using game language detection.", Log);
        Assert.Equal(EmptyPortuguese, host.Run("/tp list"));
    }

    [Fact]
    public void AnyOtherGameLanguageGivesEnglish()
    {
        Assert.Equal(EmptyEnglish, Start("", "-language", "German").Run("/tp list"));
    }

    [Fact]
    public void DetectionGivesUpAfterTwentyTries()
    {
        var host = Start();
        // With no Localization instance, detection cannot read the game language. After 550 frames
        // it has stopped retrying, so the Portuguese instance set afterwards is ignored and
        // English stays.
        Localization.instance = null;
        LanguageManager.Initialize();
        for (var frame = 0; frame < 550; frame++) MonoBehaviour.RunFrame();
        Localization.instance = new Localization("Portuguese");
        Assert.Equal(EmptyEnglish, host.Run("/tp list"));
    }

    [Fact]
    public void BothCatalogsHoldTheSameKeys() => Assert.True(LanguageManager.HaveLanguageParity());

    /// <summary>
    /// Case, surrounding spaces and separator style are ignored. Language names map to codes, and
    /// "en-US" drops to "en". An unsupported value gives an empty string.
    /// </summary>
    [Theory]
    [InlineData("PT_br", "pt-BR")]
    [InlineData("portuguese-brazil", "pt-BR")]
    [InlineData("en-US", "en")]
    [InlineData("english", "en")]
    [InlineData(" AUTO ", "auto")]
    [InlineData("fr", "")]
    public void ConfiguredValuesAreNormalized(string value, string expected) =>
        Assert.Equal(expected, LanguageCodeNormalizer.Configured(value));
}
