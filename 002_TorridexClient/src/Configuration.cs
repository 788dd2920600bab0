using System;
using System.IO;
using System.Runtime.Serialization;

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

        [DataContract]
        class Profile
        {
            [DataMember] public string NickName;
            [DataMember] public byte[] Portrait;
        }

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
            if (!File.Exists(FileName))
                return;
            using (var fs = File.OpenRead(FileName))
            {
                var profile = (Profile)new DataContractSerializer(typeof(Profile)).ReadObject(fs);
                Manager.m.LoginAccount.NickName = profile.NickName;
                Manager.m.LoginAccount.Portrait = profile.Portrait;
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            using (var fs = File.Create(FileName))
            {
                new DataContractSerializer(typeof(Profile)).WriteObject(fs, new Profile
                {
                    NickName = Manager.m.LoginAccount.NickName,
                    Portrait = Manager.m.LoginAccount.Portrait
                });
            }
        }
    }
}
