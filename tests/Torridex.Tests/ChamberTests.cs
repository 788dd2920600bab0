using System;
using System.Data.SqlServerCe;
using System.IO;
using Torridex.Client;
using Xunit;

// Chamber messages kept by ChamberManager and written to the local database by AppResourceManager.
[Collection("Manager.local_connection_setting")]
public class ChamberTests : IDisposable
{
    readonly string folder;

    public ChamberTests()
    {
        folder = Path.Combine(Path.GetTempPath(), "torridex-" + Guid.NewGuid().ToString("N"));
        Manager.local_connection_setting = new LocalConnectionSetting(Path.Combine(folder, "LocalData", "Torridex.db"));
    }

    public void Dispose()
    {
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }

    [Fact]
    public void PendingChamberMessagesAreSavedOnceAndCleared()
    {
        var sent = new DateTime(2024, 5, 1, 10, 0, 0);
        var pending = ApplicationManager.AppStore.DataRecord.ChamberMessages;
        pending.Clear();
        // the same message recorded twice (cache replay and arrival), and another speaker at the same time
        foreach (var userId in new[] { 3, 3, 4 })
            pending.Add(new ChamberMessage { BallTarget = 5, CreateTime = sent, Source = userId, Content = new ChatMessageContent { Id = userId, Name = "n", Content = "hi" } });

        AppResourceManager.SaveChamberMessages();
        pending.Add(new ChamberMessage { BallTarget = 5, CreateTime = sent, Source = 3, Content = new ChatMessageContent { Id = 3, Name = "n", Content = "hi" } });
        AppResourceManager.SaveChamberMessages();

        Assert.Empty(pending);
        using (var cnn = Manager.local_connection_setting.getSqlCeConnection())
        {
            cnn.Open();
            var count = new SqlCeCommand("SELECT COUNT(*) FROM CHAMBER_CHAT WHERE ChamberId = 5", cnn).ExecuteScalar();
            Assert.Equal(2L, Convert.ToInt64(count));
            var message = new SqlCeCommand("SELECT Message FROM CHAMBER_CHAT WHERE UserId = 3", cnn).ExecuteScalar();
            Assert.Equal("hi", message);
        }
    }
}
