/*
 * Checks that the settings file written by Settings.Save is read back whole by Settings.Load, with
 * remembered passwords stored only in converted form. It also covers the digits-only account rule,
 * the location data file and how picture parts of an incoming message are resolved. The settings
 * test points GApp.ApplicationPath at a fresh temp folder, and in finally it restores the static
 * Settings.Instance and AppData.ServiceSettings, which other tests in the collection share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torridex.Client;
using Torridex.Service.Data;
using Xunit;

// The client shell's data: the settings file with the account history and the server address (Settings.Load/Save,
// as MainWindow.Load/SaveConfiguration call them), remembered passwords (SecurityPassword), the account rule, the location data file.
[Collection("Manager.local_connection_setting")]
public class ClientShellTests
{
    [Fact]
    public void SettingsFileKeepsTheAccountHistoryTheActionsAndTheServer()
    {
        GApp.ApplicationPath = Path.Combine(Path.GetTempPath(), "torridex-" + Guid.NewGuid().ToString("N"));
        GApp.ApplicationLocalDataFolderName = "LocalData";
        var settings = Settings.Instance = new Settings { LastAccount = "10001", AutoSignin = false, DebugMode = 2 };
        // SecurityPassword.Convert works both ways: applied to text it gives the stored form, and
        // applied to the stored form it gives the text back. The password includes a space and
        // non-ASCII characters.
        settings.Accounts.Add(new LoginAccount { LoginName = "10001", Password = SecurityPassword.Convert("pa55 密码!"), IsRememberPassword = true, Status = ContactStatus.Busy });
        settings.Accounts.Add(new LoginAccount { LoginName = "10002", Password = null, IsRememberPassword = false });
        settings.ShowActions.Value = CharactarBehavior.Victory;
        settings.ServiceSettings = new ServiceSettings { Address = "192.0.2.7", Port = 4000 };
        try
        {
            settings.Save();
            string text = File.ReadAllText(Settings.FileName);
            // Neither the plain password nor any PrivateKey member may appear in the saved text.
            Assert.DoesNotContain("pa55", text);
            Assert.DoesNotContain("PrivateKey", text);

            // Load fills the current Settings.Instance, so a fresh instance is set first to prove
            // the values come from the file.
            var read = Settings.Instance = new Settings();
            Settings.Load();
            Assert.Equal("10001", read.LastAccount);
            Assert.False(read.AutoSignin);
            Assert.Equal(2, read.DebugMode);
            Assert.Equal(new[] { "10001", "10002" }, read.Accounts.Select(a => a.LoginName));
            Assert.Equal("pa55 密码!", SecurityPassword.Convert(read.Accounts[0].Password));
            Assert.True(read.Accounts[0].IsRememberPassword);
            Assert.Equal(ContactStatus.Busy, read.Accounts[0].Status);
            // A null password reads back as an empty string after Convert.
            Assert.Equal("", SecurityPassword.Convert(read.Accounts[1].Password));
            Assert.Equal(CharactarBehavior.Victory, read.ShowActions.Value);
            Assert.Equal(new ActionSetting().TheList, read.ShowActions.TheList);
            // The server address and port are loaded into AppData.ServiceSettings, not into the
            // Settings object.
            Assert.Equal("192.0.2.7:4000", AppData.ServiceSettings.Address + ":" + AppData.ServiceSettings.Port);
        }
        finally
        {
            AppData.ServiceSettings = new ServiceSettings();
            Settings.Instance = new Settings();         // DebugMode 2 would send every log line to the WPF debug viewer
            Directory.Delete(GApp.ApplicationPath, true);
        }
    }

    [Theory]
    [InlineData("10001", true)]
    [InlineData("1000a", false)]
    [InlineData("", false)]
    public void AccountMustBeDigits(string account, bool valid)
    {
        // Only non-empty strings made of digits pass.
        Assert.Equal(valid, Util.IsMyNumber(account));
    }

    [Fact]
    public void LocationDataHoldsTheRegisterPageDefaults()
    {
        // The location data file is looked for under the test output folder.
        GApp.ApplicationPath = AppContext.BaseDirectory;
        VResourceManager.LoadLocationData();

        var china = AppData.Location.CountryRegion.Single(c => c.Name == "中国");
        var guangdong = china.State.Single(s => s.Name == "广东");
        Assert.Contains(guangdong.City, c => c.Name == "广州市" && !string.IsNullOrEmpty(c.Code));
        Assert.All(china.State, s => Assert.False(string.IsNullOrEmpty(s.Code)));
    }

    [Fact]
    public void IncomingMessagePartsResolvePicturesToTheTempPath()
    {
        GApp.TempPath = Path.GetTempPath();
        var parts = (List<string>)Json.DeserializeJsonToObject("[\"<html/>hi\",\"pic1\",\".png\"]");
        var resolved = (List<string>)ServiceOperationFactory.Current.Resolve(new ChatMessage(), null, new ServiceData { Tag = parts }).Tag;

        // The text part stays as it is, the bare name is joined to GApp.TempPath, and ".png" stays
        // as it is.
        Assert.Equal(new[] { "<html/>hi", Path.Combine(GApp.TempPath, "pic1"), ".png" }, resolved);
    }
}
