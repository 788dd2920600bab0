using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using Torridex.Client;
using Torridex.Service.Data;
using Xunit;

// The client's local database (DataAccessEmbeddedDB, SqlCe* over the stand-in): the statements as Net.cs writes them,
// and the local jobs through Net from a filled table to their result.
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
        ChamberChannelManager.GetInstance().DataDictionary.Clear();
        ChamberChannelManager.GetInstance().ChamberChannels.Clear();
        Net.SuccessOperation += OnOperation;
    }

    [Fact]
    public void ChatMessagesAreNumberedPerSpeakerAndTime()
    {
        int accountId = 7, userId = 3, chamberId = 5;
        var chatTime = new DateTime(2024, 5, 1, 10, 0, 0);
        using (var dao = new DataAccessEmbeddedDB())
        {
            foreach (var time in new[] { chatTime, chatTime, chatTime.AddSeconds(1) })
            {
                // Net.cs GetOfflineMessageHandle / SendContactMessageHandle (CHAT<account id> is made on first need)
                var number = (int)dao.GetMax(
                    "speaker", userId, string.Format("CHAT{0}", accountId), new SqlParameterEx("@createTime", time));
                dao.Insert(string.Format("INSERT INTO CHAT{0} (speaker,createTime,content,nickname,number) VALUES (@speaker,@createTime,@content,@nickname,@number)", accountId),
                    new SqlParameterEx("@speaker", userId),
                    new SqlParameterEx("@createTime", time),
                    new SqlParameterEx("@content", "hi"),
                    new SqlParameterEx("@nickname", "n"),
                    new SqlParameterEx("@number", number + 1)
                    );
                number = (int)dao.GetMax(
                    "chamberId", chamberId, "CHAMBERCHAT", new SqlParameterEx("@createTime", time));
                dao.Insert("INSERT INTO CHAMBERCHAT (chamberid,talker,createTime,content,nickname,number) Values (@chamberid,@talker,@createTime,@content,@nickname,@number)",
                    new SqlParameterEx("@chamberid", chamberId),
                    new SqlParameterEx("@talker", "u"),
                    new SqlParameterEx("@createTime", time),
                    new SqlParameterEx("@content", "x"),
                    new SqlParameterEx("@nickname", "n"),
                    new SqlParameterEx("@number", number + 1)
                    );
            }
            Assert.Equal(2, dao.GetMax("speaker", userId, "CHAT7", new SqlParameterEx("@createTime", chatTime)));
            Assert.Equal(1, dao.GetMax("speaker", userId, "CHAT7", new SqlParameterEx("@createTime", chatTime.AddSeconds(1))));
            Assert.Equal(2, dao.GetMax("chamberId", chamberId, "CHAMBERCHAT", new SqlParameterEx("@createTime", chatTime)));
            Assert.Equal(0, dao.GetMax("speaker", 4, "CHAT7", new SqlParameterEx("@createTime", chatTime)));
            Assert.Equal(chatTime, (DateTime)dao.GetData("select createTime from CHAT7 where number = 2"));
        }

        // Net.cs SendChamberMessageHandle
        using (var cnn = Manager.local_connection_setting.getSqlCeConnection())
        {
            cnn.Open();
            SqlCeCommand cmd = new SqlCeCommand("INSERT INTO CHAMBER_CHAT (SendTime,ChamberId,UserId,Message,Nickname,pictures) VALUES (@0,@1,@2,@3,@4,@5)", cnn);
            foreach (var p in new object[] { chatTime, chamberId, userId, "hello", "nick", "p1;p2" })
                cmd.Parameters.Add(new SqlCeParameter("@" + cmd.Parameters.Count, p));
            cmd.ExecuteNonQuery();
        }
        using (var dao = new DataAccessEmbeddedDB())
            Assert.Equal("hello", dao.GetData("select Message from CHAMBER_CHAT where ChamberId = 5 and SendTime = @t", new SqlParameterEx("@t", chatTime)));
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
        net.Start(new MemoryStream());

        net.GetRecommendedChamberList();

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
        using (var dao = new DataAccessEmbeddedDB())
        {
            foreach (var nickName in new[] { "old", "new" })
                // Net.cs GetContactListHandle
                dao.InsertOrUpdate("CONTACT", 3, new SqlParameterEx("@Id", 3),
                new SqlParameterEx("@NickName", nickName),
                new SqlParameterEx("@DisplayName", "d"),
                new SqlParameterEx("@Gender", ContactStatus.Hide),
                new SqlParameterEx("@ContactGroup", "g"),
                new SqlParameterEx("@Comment", null),
                new SqlParameterEx("@ContactState", ContactStatus.Busy),
                new SqlParameterEx("@Stranger", true),
                new SqlParameterEx("@ContactDialogContent", 5L)
                );
            Assert.Equal("new", dao.GetData("select NickName from CONTACT where Id = 3"));
            Assert.Equal((int)ContactStatus.Busy, dao.GetData("select ContactState from CONTACT"));
            Assert.Equal(true, dao.GetData("select Stranger from CONTACT"));
            dao.Delete("CONTACT", 3);   // Net.cs DeleteContactHandle
            Assert.Null(dao.GetData("select Id from CONTACT"));

            foreach (var applyingName in new[] { "first", "second" })
                // Net.cs AddContactHandle
                dao.Insert("INSERT OR REPLACE INTO ADD_CONTACT_REQUEST (RequesterId, RequesterName, ActionName, Status, ApplyTime, HandleTime) VALUES (@RequesterId, @RequesterName, @ActionName, @Status, @ApplyTime, @HandleTime)"
                    , new SqlParameterEx("@RequesterId", 9)
                    , new SqlParameterEx("@RequesterName", applyingName)
                    , new SqlParameterEx("@ActionName", ContactStatus.Hide)
                    , new SqlParameterEx("@Status", 0)
                    , new SqlParameterEx("@ApplyTime", DateTime.Now)
                    , new SqlParameterEx("@HandleTime", DateTime.Now)
                    );
            Assert.Equal("second", dao.GetData("select group_concat(RequesterName) from ADD_CONTACT_REQUEST"));
        }
        using (var dao = new DataAccessServerDB())
        {
            // Net.cs CreateChamberHandle
            dao.InsertOrUpdate("CHAMBER", 4, new SqlParameterEx("@json", "{\"Id\":4}"));
            Assert.Equal("{\"Id\":4}", dao.GetData("select json from CHAMBER where id = 4"));
        }
    }
}
