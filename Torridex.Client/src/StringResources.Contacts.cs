/*
 * Adds contact, conversation and file-transfer strings to StringResources. Each property passes
 * its own name to Find as the key, so any of them is null when the dictionary lacks that key.
 */
namespace Torridex.Service
{
    /// <summary>
    /// 联系人、会话与文件传输的界面字符串。
    /// </summary>
    public partial class StringResources
    {
        public string FileTransferViewer { get { return Find("FileTransferViewer"); } }

        public string CommitSuccessful { get { return Find("CommitSuccessful"); } }

        public string MessageReadFalse { get { return Find("MessageReadFalse"); } }

        public string StringAccord { get { return Find("StringAccord"); } }

        public string ExistNameMsg { get { return Find("ExistNameMsg"); } }

        /// <summary>
        /// Request2 and Request3 are separate keys, and each is returned exactly as stored, with no
        /// formatting applied here.
        /// </summary>
        public string Request2 { get { return Find("Request2"); } }

        public string Request3 { get { return Find("Request3"); } }

        public string Boy { get { return Find("Boy"); } }

        public string Girl { get { return Find("Girl"); } }

        public string NoSex { get { return Find("NoSex"); } }
    }
}
