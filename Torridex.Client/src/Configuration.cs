/*
 * Saves and loads the logged-in account's nickname and portrait as a small binary file under
 * LocalData, named after Manager.m.userofconfiguration. Each field is preceded by a presence flag,
 * and the portrait also by its byte length.
 */
using System;
using System.IO;

namespace Torridex.Client
{
    /// <summary>
    /// 账户配置：与服务器通讯的共享密钥（密钥交换的结果），以及按用户号保存在本地数据目录的
    /// 个人资料（昵称、头像）。
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// 通讯正文的 DES 密钥；密钥交换前为 0。
        /// </summary>
        public int SharedKey { get; set; }

        string FileName
        {
            get
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LocalData",
                    Manager.m.userofconfiguration + ".config");
            }
        }

        public void Load()
        {
            // If no file exists yet, the account's current values are left untouched.
            if (!File.Exists(FileName))
                return;
            using (var reader = new BinaryReader(File.OpenRead(FileName)))
            {
                // Reads in the order Save writes: a flag then the nickname, and a flag, a length
                // and the portrait bytes. A false flag sets the field to null.
                Manager.m.LoginAccount.NickName = reader.ReadBoolean() ? reader.ReadString() : null;
                Manager.m.LoginAccount.Portrait = reader.ReadBoolean() ? reader.ReadBytes(reader.ReadInt32()) : null;
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            using (var writer = new BinaryWriter(File.Create(FileName)))
            {
                var account = Manager.m.LoginAccount;
                writer.Write(account.NickName != null);
                if (account.NickName != null)
                    writer.Write(account.NickName);
                writer.Write(account.Portrait != null);
                if (account.Portrait != null)
                {
                    writer.Write(account.Portrait.Length);
                    writer.Write(account.Portrait);
                }
            }
        }
    }
}
