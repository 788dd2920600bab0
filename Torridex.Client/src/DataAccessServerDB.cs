namespace Torridex.Client
{
    /// <summary>
    /// 服务端数据的本地存储: records the server sent (e.g. CHAMBER as json), kept in the same local database.
    /// </summary>
    public class DataAccessServerDB : DataAccessEmbeddedDB
    {
    }
}
