using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Torridex.Client;
using Torridex.Service.Data;
using Xunit;

// The client shell's data: the settings file with the account history (as MainWindow.Load/SaveConfiguration
// serialize it), remembered passwords (SecurityPassword), the account rule, the location data file.
public class ClientShellTests
{
    [Fact]
    public void SettingsFileKeepsTheAccountHistoryWithItsRememberedPassword()
    {
        var settings = new Settings { LastAccount = "10001", AutoSignin = false, DebugMode = 2 };
        settings.Accounts.Add(new LoginAccount { LoginName = "10001", Password = SecurityPassword.Convert("pa55 密码!"), IsRememberPassword = true, Status = ContactStatus.Busy });
        settings.Accounts.Add(new LoginAccount { LoginName = "10002", Password = null, IsRememberPassword = false });
        string path = Path.Combine(Path.GetTempPath(), "torridex-" + Guid.NewGuid().ToString("N") + ".config");
        try
        {
            using (var fs = new FileStream(path, FileMode.Create))
                new XmlSerializer(typeof(Settings)).Serialize(fs, settings);
            string text = File.ReadAllText(path);
            Assert.DoesNotContain("pa55", text);
            Assert.DoesNotContain("PrivateKey", text);

            Settings read;
            using (var fs = new FileStream(path, FileMode.Open))
                read = (Settings)new XmlSerializer(typeof(Settings)).Deserialize(fs);
            Assert.Equal("10001", read.LastAccount);
            Assert.False(read.AutoSignin);
            Assert.Equal(2, read.DebugMode);
            Assert.Equal(new[] { "10001", "10002" }, read.Accounts.Select(a => a.LoginName));
            Assert.Equal("pa55 密码!", SecurityPassword.Convert(read.Accounts[0].Password));
            Assert.True(read.Accounts[0].IsRememberPassword);
            Assert.Equal(ContactStatus.Busy, read.Accounts[0].Status);
            Assert.Equal("", SecurityPassword.Convert(read.Accounts[1].Password));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Theory]
    [InlineData("10001", true)]
    [InlineData("1000a", false)]
    [InlineData("", false)]
    public void AccountMustBeDigits(string account, bool valid)
    {
        Assert.Equal(valid, Util.IsMyNumber(account));
    }

    [Fact]
    public void LocationDataHoldsTheRegisterPageDefaults()
    {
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

        Assert.Equal(new[] { "<html/>hi", Path.Combine(GApp.TempPath, "pic1"), ".png" }, resolved);
        Assert.Equal("a<emot/>3", EmotionParserUTF8.TranslateServer("a" + MessageSymbol.Emotion + "3"));
        Assert.Equal("你好", BaseEncodingTransformer.DecodeFromString(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("你好"))));
    }
}
