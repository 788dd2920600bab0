-- The client's local database: its tables, created on first use by LocalConnectionSetting.getSqlCeConnection()
CREATE TABLE IF NOT EXISTS CHAMBER_CHANNEL (Id int, chamberId int, ChannelId int, Name nvarchar(100), ChannelName nvarchar(100), Icon nvarchar(256), Count int, password nvarchar(50), PRIMARY KEY (chamberId, ChannelId));
CREATE TABLE IF NOT EXISTS SPECIAL_GALLERY (chamberId int, channelId int, number int, updated datetime DEFAULT '2048-01-01 00:00:00', hasImage nvarchar(256), PRIMARY KEY (chamberId, channelId, number));
CREATE TABLE IF NOT EXISTS CHAMBERCHAT (chamberid int, talker nvarchar(50), createTime datetime, content ntext, nickname nvarchar(100), number int, PRIMARY KEY (chamberid, createTime, number));
CREATE TABLE IF NOT EXISTS CHAMBER_CHAT (SendTime datetime, ChamberId int, UserId int, Message ntext, Nickname nvarchar(100), pictures ntext);
CREATE TABLE IF NOT EXISTS STRANGERCHAT (speaker int, createTime datetime, content ntext, nickname nvarchar(100), number int, PRIMARY KEY (speaker, createTime, number));
CREATE TABLE IF NOT EXISTS CONTACT (Id int PRIMARY KEY, NickName nvarchar(100), DisplayName nvarchar(100), Gender int, ContactGroup nvarchar(100), Comment ntext, ContactState int, Stranger bit, ContactDialogContent bigint);
CREATE TABLE IF NOT EXISTS ADD_CONTACT_REQUEST (RequesterId int PRIMARY KEY, RequesterName nvarchar(100), ActionName int, Status int, ApplyTime datetime, HandleTime datetime);
CREATE TABLE IF NOT EXISTS CHAMBER (id int PRIMARY KEY, json ntext);
