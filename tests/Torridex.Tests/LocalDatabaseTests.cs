using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torridex.Client;
using Torridex.Service.Data;
using Xunit;

// The client's local database (DataAccessEmbeddedDB, SqlCe* over the stand-in), filled and read by Net's own handlers
// from the frames the server sends; CHAMBER_CHANNEL and SPECIAL_GALLERY rows are laid in as the channel and gallery jobs leave them.
[Collection("Manager.local_connection_setting")]
public class LocalDatabaseTests : IDisposable
{
    readonly string folder;

    public void Dispose()
    {
        Net.SuccessOperation -= OnOperation;
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }

    readonly List<(SuccessOperationType, object[])> operations = new List<(SuccessOperationType, object[])>();
    void OnOperation(SuccessOperationType type, object[] args) => operations.Add((type, args));
    object[] Result(SuccessOperationType type) => operations.Single(o => o.Item1 == type).Item2;

    public LocalDatabaseTests()
    {
        folder = Path.Combine(Path.GetTempPath(), "torridex-" + Guid.NewGuid().ToString("N"));
        Manager.local_connection_setting = new LocalConnectionSetting(Path.Combine(folder, "LocalData", "Torridex.db"));
        Manager.m.configuration.SharedKey = 0;
        LoginAccount.Instance.Id = 1001;
        ChamberChannelManager.GetInstance().DataDictionary.Clear();
        ChamberChannelManager.GetInstance().ChamberChannels.Clear();
        Net.SuccessOperation += OnOperation;
    }

    static string Enc(string text) => Torridex.Security.RealExperienceSecurityService.EncryptionDesCbc(0, 0, text);

    [Fact]
    public void ChatsAreKeptNumberedPerSpeakerAndTime()
    {
        // offline messages (a contact's, a chamber's, a stranger's), then a contact chat at the same time
        // (the CHAMBER_CHAT reply carries the client's own ChamberMessage, which DataContract reads only where WPF loads)
        GlobalDataSingleton.GetInstance().ContactList = new List<Contact> { new Contact { ID = 3 } };
        var t = new DateTime(2024, 5, 1, 10, 0, 0);
        var offline = new[] { (t, 3), (t, 3), (t.AddSeconds(1), 3), (t, (int)ChamberMessageFlag.IsChamber | 5), (t, 4) };
        NetTests.Run(new Net(), int.MaxValue,
            NetTests.Frame(0, (ushort)ModuleType.GET_OFFLINE_MESSAGE, w =>
            {
                w.Write(offline.Length);
                foreach (var (time, userId) in offline)
                {
                    var content = new ChatMessageContent { Id = 3, Name = Enc("n"), Content = "hi" }.GetBytes();
                    w.WriteDateTime(time); w.Write(userId); w.WriteBool(false); w.Write(content.Length); w.Write(content);
                }
            }),
            NetTests.Frame(0, (ushort)ModuleType.CONTACT_CHAT, w =>
            {
                w.WriteMessage(new ContactStatusMessage { State = ContactStatusEnum.Published });
                w.WriteDateTime(t); w.Write(3); w.WriteUTF8(Enc("me")); w.WriteUTF8(Enc("yo")); w.Write(0);
            }));

        using (var dao = new DataAccessEmbeddedDB())
        {
            Assert.Equal("1,2,3,1", dao.GetData("select group_concat(number) from (select number from CHAT1001 where speaker = 3 order by createTime, number)"));
            Assert.Equal("hi,hi,yo,hi", dao.GetData("select group_concat(content) from (select content from CHAT1001 order by createTime, number)"));
            Assert.Equal("1", dao.GetData("select group_concat(number) from CHAMBERCHAT where chamberId = 5"));
            Assert.Equal("n", dao.GetData("select group_concat(nickname) from STRANGERCHAT where speaker = 4"));
        }
    }

    // CHAMBER_CHANNEL rows: chamber (Id), channel, chamber name, channel name, icon, Count, password
    static void FillChannels(params (int, int, string, string, string, int, string)[] rows)
    {
        using (var dao = new DataAccessEmbeddedDB())
            foreach (var r in rows)
                dao.Insert("INSERT INTO CHAMBER_CHANNEL (Id, chamberId, ChannelId, Name, ChannelName, Icon, Count, password) VALUES (@Id, @Id, @ChannelId, @Name, @ChannelName, @Icon, @Count, @password)",
                    new SqlParameterEx("@Id", r.Item1), new SqlParameterEx("@ChannelId", r.Item2), new SqlParameterEx("@Name", r.Item3),
                    new SqlParameterEx("@ChannelName", r.Item4), new SqlParameterEx("@Icon", r.Item5), new SqlParameterEx("@Count", r.Item6), new SqlParameterEx("@password", r.Item7));
    }

    [Fact]
    public void ChamberShowMessageListsChambersByChannelsAndKeepsPasswords()
    {
        FillChannels((1, 10, "A", "a10", "a.png", 1, ""), (2, 20, "B", "b20", "b.png", 1, ""), (2, 21, "B", "b21", "b.png", 1, "pw21"));
        Manager.m.BufferedData.ChamberCarouseObject.CHAMBER_CAROUSE_RESOUCES_LIST = new List<string> { "c.png;http://127.0.0.1/c" };
        GlobalDataSingleton.GetInstance().OtherData.ChamberCommend = "cmd";

        new Net().GetChamberShowMessage(0);

        var message = (ChamberShowMessage)Result(SuccessOperationType.GetChamberShowMessage)[0];
        Assert.Same(Manager.m.BufferedData.ChamberShowMessage, message);
        Assert.Equal(Constants.CHAMBER_NOTICE, message.ChamberNotice);
        Assert.Equal("c.png http://127.0.0.1/c cmd", message.ChamberCarouse.Single().Image + " " + message.ChamberCarouse.Single().Url + " " + message.ChamberCommand);
        Assert.Equal(new[] { "2/20/B/b20/b.png", "1/10/A/a10/a.png" }, message.RecommendedChamber.Select(r => r.Id + "/" + r.ChannelId + "/" + r.Name + "/" + r.ChannelName + "/" + r.Icon));
        Assert.Equal("pw21", ChamberChannelManager.GetInstance().ChamberChannels[21].Password);
    }

    [Fact]
    public void RecommendedChambersComeByCount()
    {
        FillChannels((1, 10, "A", "a", "a.png", 3, ""), (2, 20, "B", "b", "b.png", 9, ""), (3, 30, "C", "c", "c.png", 5, ""));
        var net = new Net();
        var stream = new MemoryStream();
        net.Start(stream);

        net.GetRecommendedChamberList();

        Assert.Equal(0, stream.Length);                     // read locally: nothing to acknowledge
        var list = (List<RecommendedChamberView>)Result(SuccessOperationType.GetRecommendedChamberList)[0];
        Assert.Equal(new[] { "2/20/b.png", "3/30/c.png", "1/10/a.png" }, list.Select(r => r.Id + "/" + r.ChannelId + "/" + r.Icon));
        Assert.Same(list, Manager.m.BufferedData.RecommendedChambers);
    }

    [Fact]
    public void GalleryPictureUpdatedIsReadBackFromTheLocalState()
    {
        GlobalDataSingleton.GetInstance().CurrentChamber.Id = 5;
        GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId = 2;
        FillChannels((5, 2, "E", "e2", "e.png", 1, "secret"), (5, 3, "E", "e3", "e.png", 1, "other"));
        using (var dao = new DataAccessEmbeddedDB())
            for (int i = 1; i < 26; ++i)
                foreach (var channelId in new[] { 2, 3 })
                    dao.Insert("INSERT INTO SPECIAL_GALLERY (chamberId, channelId, number) VALUES (5, @ch, @n)", new SqlParameterEx("@ch", channelId), new SqlParameterEx("@n", i));

        // the server says picture 7 of the current channel changed (no slices): Net marks it updated=getdate() and reads the gallery back
        NetTests.Run(new Net(), int.MaxValue, NetTests.Frame(0, (ushort)ModuleType.UPDATE_GALLERY_DATA, w => { w.Write(7); w.Write(0); }));

        var gallery = (List<SpecialGallery>)Result(SuccessOperationType.GetGalleryElements)[0];
        Assert.Equal(Enumerable.Range(1, 25), gallery.Select(g => g.Number));
        Assert.Equal(new[] { 7 }, gallery.Where(g => g.HasImage).Select(g => g.Number));
        Assert.Equal(Float3.Value(1, 1, 0), gallery[6].Focus);
        var saved = ChamberChannelManager.GetInstance().ChamberChannels[2];
        Assert.Equal("secret", saved.Password);
        Assert.Same(gallery, saved.SpecialGallery);
    }

    [Fact]
    public void ContactsRequestsAndChambersAreReplacedAndDeleted()
    {
        Func<string, byte[]> contactList = nickName => NetTests.Frame(0, (ushort)ModuleType.CONTACT_LIST, w =>
        {
            w.Write(1);
            w.Write(3); w.WriteUTF8(nickName); w.WriteUTF8("d"); w.Write(0); w.WriteUTF8("g"); w.WriteUTF8("");
            w.Write((int)ContactStatusEnum.Published); w.WriteBool(true); w.Write(5L);
        });
        Func<string, byte[]> request = name => NetTests.Frame(0, (ushort)ModuleType.ADD_CONTACT, w => { w.WriteUTF8(MessageEnum.ALL); w.Write(9); w.WriteUTF8(name); });
        NetTests.Run(new Net(), int.MaxValue, contactList("old"), contactList("new"), request("first"), request("second"),
            NetTests.Frame(0, (ushort)ModuleType.CREATE_CHAMBER, w => w.WriteMessage(new ChamberView { ID = 4, Name = "room" })));

        using (var dao = new DataAccessEmbeddedDB())
        {
            Assert.Equal("new", dao.GetData("select group_concat(NickName) from CONTACT where Id = 3"));
            Assert.Equal((int)ContactStatusEnum.Published, dao.GetData("select ContactState from CONTACT"));
            Assert.Equal(true, dao.GetData("select Stranger from CONTACT"));
            Assert.Equal("second", dao.GetData("select group_concat(RequesterName) from ADD_CONTACT_REQUEST"));
        }
        using (var dao = new DataAccessServerDB())
            Assert.Contains("\"room\"", (string)dao.GetData("select json from CHAMBER where id = 4"));

        NetTests.Run(new Net(), int.MaxValue, NetTests.Frame(0, (ushort)ModuleType.CONTACT_GET, w => w.Write(3)));
        using (var dao = new DataAccessEmbeddedDB())
            Assert.Null(dao.GetData("select Id from CONTACT"));
        Assert.Empty(GlobalDataSingleton.GetInstance().ContactList);
    }
}
