-- CHAT<account id>: one table of contact chats per signed-in account, created when first needed ({0} is the table name)
CREATE TABLE IF NOT EXISTS {0} (speaker int, createTime datetime, content ntext, nickname nvarchar(100), number int, PRIMARY KEY (speaker, createTime, number));
