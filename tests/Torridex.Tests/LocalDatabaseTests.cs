using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using Torridex.Client;
using Torridex.Service.Data;
using Xunit;

// The client's local database (DataAccessEmbeddedDB, SqlCe* over the stand-in), with the statements as Net.cs writes them.
[Collection("Manager.local_connection_setting")]
public class LocalDatabaseTests : IDisposable
{
    readonly string folder;

    public void Dispose()
    {
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }

    public LocalDatabaseTests()
    {
        folder = Path.Combine(Path.GetTempPath(), "torridex-" + Guid.NewGuid().ToString("N"));
        Manager.local_connection_setting = new LocalConnectionSetting(Path.Combine(folder, "LocalData", "Torridex.db"));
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
    }

    [Fact]
    public void GalleryLocalStateAndChannelPassword()
    {
        int chamberId = 5, channelId = 2;
        using (var dao = new DataAccessEmbeddedDB())
        {
            dao.Insert("INSERT INTO CHAMBER_CHANNEL (Id, chamberId, ChannelId, Count, password) VALUES (@c, @c, @ch, 1, @p)",
                new SqlParameterEx("@c", chamberId), new SqlParameterEx("@ch", channelId), new SqlParameterEx("@p", "secret"));
            for (int i = 1; i < 4; ++i)
                dao.Insert("INSERT INTO SPECIAL_GALLERY (chamberId, channelId, number) VALUES (@c, @ch, @n)",
                    new SqlParameterEx("@c", chamberId), new SqlParameterEx("@ch", channelId), new SqlParameterEx("@n", i));

            // Net.cs UpdateGalleryDataHandle, DeleteGalleryPictureHandle
            dao.Insert("UPDATE SPECIAL_GALLERY SET updated=getdate() WHERE chamberId=@chamberId and channelId=@channelId and number=@number",
                new SqlParameterEx("@chamberId", chamberId), new SqlParameterEx("@channelId", channelId), new SqlParameterEx("@number", 1));
            dao.Insert("UPDATE SPECIAL_GALLERY SET hasImage='' ,updated=getdate() WHERE chamberId=@chamberId and channelId=@channelId and number=@number",
                new SqlParameterEx("@chamberId", chamberId), new SqlParameterEx("@channelId", channelId), new SqlParameterEx("@number", 2));

            // Net.cs GetGalleryElementsHandle, local path
            var ret = dao.GetData("select password from CHAMBER_CHANNEL where channelId = @channelId and chamberId = @chamberId", new SqlParameterEx("@channelId", channelId),
                new SqlParameterEx("@chamberId", chamberId));
            Assert.Equal("secret", ret.ToString());
            var hasImage = new List<bool>();
            for (int i = 1; i < 4; ++i)
            {
                Object obj = dao.GetData("select updated from SPECIAL_GALLERY where chamberId = @chamberId and channelId = @channelId and number = @number", new SqlParameterEx("@chamberId", chamberId),
                    new SqlParameterEx("@channelId", channelId), new SqlParameterEx("@number", i));
                var obj2 = (DateTime)obj;
                hasImage.Add(obj2.Year != 2048);
                if (i == 1)
                    Assert.True((DateTime.Now - obj2).TotalMinutes < 1);
            }
            Assert.Equal(new[] { true, true, false }, hasImage);
            Assert.Equal("", dao.GetData("select hasImage from SPECIAL_GALLERY where number = 2"));
        }
    }

    [Fact]
    public void RecommendedChambersAndChamberChatThroughSqlCe()
    {
        using (var dao = new DataAccessEmbeddedDB())
            foreach (var row in new[] { (1, 10, "a.png", 3), (2, 20, "b.png", 9), (3, 30, "c.png", 5) })
                dao.Insert("INSERT INTO CHAMBER_CHANNEL (Id, chamberId, ChannelId, Icon, Count) VALUES (@Id, @Id, @ChannelId, @Icon, @Count)",
                    new SqlParameterEx("@Id", row.Item1), new SqlParameterEx("@ChannelId", row.Item2),
                    new SqlParameterEx("@Icon", row.Item3), new SqlParameterEx("@Count", row.Item4));

        // Net.cs GetRecommendedChamberListHandle
        var ids = new List<string>();
        using (SqlCeConnection cnn = Manager.local_connection_setting.getSqlCeConnection())
        {
            cnn.Open();
            SqlCeCommand command = new SqlCeCommand("SELECT * From CHAMBER_CHANNEL order by Count desc", cnn);
            SqlCeDataReader reader1 = command.ExecuteReader();
            while (reader1.Read() && ids.Count < 26)
            {
                var roomId = reader1.GetInt32(reader1.GetOrdinal("Id"));
                var icon = reader1.GetString(reader1.GetOrdinal("Icon"));
                var channelId = reader1.GetInt32(reader1.GetOrdinal("ChannelId"));
                ids.Add(roomId + "/" + channelId + "/" + icon);
            }
        }
        Assert.Equal(new[] { "2/20/b.png", "3/30/c.png", "1/10/a.png" }, ids);

        // Net.cs SendChamberMessageHandle
        using (var cnn = Manager.local_connection_setting.getSqlCeConnection())
        {
            cnn.Open();
            SqlCeCommand cmd = new SqlCeCommand("INSERT INTO CHAMBER_CHAT (SendTime,ChamberId,UserId,Message,Nickname,pictures) VALUES (@0,@1,@2,@3,@4,@5)", cnn);
            cmd.Parameters.Add(new SqlCeParameter("@0", new DateTime(2024, 1, 2)));
            cmd.Parameters.Add(new SqlCeParameter("@1", 5));
            cmd.Parameters.Add(new SqlCeParameter("@2", 3));
            cmd.Parameters.Add(new SqlCeParameter("@3", "hello"));
            cmd.Parameters.Add(new SqlCeParameter("@4", "nick"));
            cmd.Parameters.Add(new SqlCeParameter("@5", "p1;p2"));
            cmd.ExecuteNonQuery();
        }
        using (var dao = new DataAccessEmbeddedDB())
            Assert.Equal("hello", dao.GetData("select Message from CHAMBER_CHAT where ChamberId = 5 and SendTime = @t", new SqlParameterEx("@t", new DateTime(2024, 1, 2))));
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
