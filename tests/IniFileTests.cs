/*
 * Checks the shipped GraphicsSwitch.ini and its reader. Each key the window uses must have
 * nonblank English text, which German lookups return unchanged, and a missing key reads as an
 * empty string. GetLanguage must turn the current culture into a section name.
 */
using System;
using System.Globalization;
using System.IO;
using Xunit;

public class IniFileTests
{
    // Every key that MainWindow reads.
    private static readonly string[] Keys =
    {
        "Main.OKButton", "Main.CheckBox", "Main.ModeNV", "Main.ModeIntel", "Main.ModeBoth", "Main.ModeRemark",
        "Main.MsgNV", "Main.MsgIntel", "Main.MsgBoth", "Main.MsgHDMIDisable",
        "Reboot.Title", "Reboot.Message", "Reboot.Now", "Reboot.Later", "Warning.Message", "Warning.Exit",
    };

    private static Ini.IniFile ShippedIni()
    {
        // The path resolves against the test output folder, not the working directory, so the ini
        // must be copied there by the build.
        return new Ini.IniFile(Path.Combine(AppContext.BaseDirectory, "GraphicsSwitch.ini"));
    }

    [Fact]
    public void IniReadValue_GivesTheEnglishTextOfEveryKey_AndFallsBackToEnglish()
    {
        Ini.IniFile ini = ShippedIni();

        foreach (string key in Keys)
        {
            string text = ini.IniReadValue("ENG", key);
            Assert.False(string.IsNullOrWhiteSpace(text), key + " has no text in [ENG]");
            Assert.Equal(text, ini.IniReadValue("GER", key));
        }

        // The remark is appended straight after a mode's label.
        Assert.StartsWith(" ", ini.IniReadValue("ENG", "Main.ModeRemark"));
        // An unknown key must give an empty string, not null or an exception.
        Assert.Equal("", ini.IniReadValue("ENG", "Main.NoSuchKey"));
    }

    [Theory]
    [InlineData("de-DE", "GER")]
    [InlineData("zh-TW", "CHT")]
    [InlineData("en-GB", "ENG")]
    public void GetLanguage_MapsTheCultureToItsSection(string culture, string section)
    {
        // CurrentCulture belongs to the running thread, so the finally block restores it and later
        // tests on this thread keep their culture.
        CultureInfo saved = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            Assert.Equal(section, ShippedIni().GetLanguage());
        }
        finally
        {
            CultureInfo.CurrentCulture = saved;
        }
    }
}
