/*
 * Declares the data shapes and codes exchanged with the server: an RSA key pair that can create
 * keys and encrypt with its public half, request and reply classes for chambers, contacts and
 * chats, and enums and constants for states and notice flags. Apart from RsaKeyPair and
 * ToChamberId, the types only hold values.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Torridex.Service.Data {

    /// <summary>
    /// RSA 密钥对（RSAParameters 的 Xml）。只有公钥时 PrivateKey 为 null。
    /// </summary>
    public class RsaKeyPair {
        /// <summary>
        /// Both halves are XML strings as produced by ToXmlString, and PublicKey must be set before
        /// Encrypt is called.
        /// </summary>
        public string PublicKey { get; set; }
        public string PrivateKey { get; set; }

        public static RsaKeyPair Create() {
            // A 2048-bit key is generated and both halves are exported as XML. The RSA object is
            // disposed once the strings exist, so the XML is the only copy kept.
            using (var rsa = RSA.Create(2048)) {
                return new RsaKeyPair { PublicKey = rsa.ToXmlString(false), PrivateKey = rsa.ToXmlString(true) };
            }
        }

        /// <summary>
        /// 用公钥加密（PKCS#1 v1.5）。
        /// </summary>
        public byte[] Encrypt(byte[] data) {
            // Only PublicKey is loaded, so encryption works on a pair that holds just the public
            // half. With PKCS#1 v1.5 and a 2048-bit key, data can be at most 245 bytes.
            using (var rsa = RSA.Create()) {
                rsa.FromXmlString(PublicKey);
                return rsa.Encrypt(data, RSAEncryptionPadding.Pkcs1);
            }
        }
    }

    /// <summary>
    /// Flags allow both states at once: a State of 3 combines PublicKey and EncryptedSharedKey.
    /// </summary>
    [Flags]
    public enum KeyAgreementStateEnum {
        PublicKey = 1,
        EncryptedSharedKey = 2
    }

    /// <summary>
    /// 密钥交换（KEY_AGREEMENT）。状态含 EncryptedSharedKey 时随后是一条 BinaryDataMessage。
    /// </summary>
    public class KeyAgreementMessage {
        public int UserId { get; set; }
        public KeyAgreementStateEnum State { get; set; }
        public RsaKeyPair Key { get; set; }
    }

    public class BinaryDataMessage {
        public byte[] Data { get; set; }
    }

    public class ImageMessage {
        public byte[] Data { get; set; }
        public int Number { get; set; }
    }

    public enum ApplyingStateEnum {
        Applying,
        Admin
    }

    public class ChamberPetitionMessage {
        public ApplyingStateEnum State { get; set; }
    }

    public class ChamberChannelMessage {
        public int ChannelId { get; set; }
    }

    public class ChamberChannelView {
        public int ChannelId { get; set; }
        public string ChannelName { get; set; }
        public bool HasPassword { get; set; }
    }

    /// <summary>
    /// 联系人关系的状态（不同于在线状态 ContactStatus）。
    /// </summary>
    public enum ContactStatusEnum {
        /// <summary>
        /// Offline is 0, so a State that was never set reads as Offline.
        /// </summary>
        Offline,
        Published,
        Deleted
    }

    public class ContactStatusMessage {
        public ContactStatusEnum State { get; set; }
    }

    public class ChamberCarouse {
        public string Image { get; set; }
        public string Url { get; set; }
    }

    public class ChamberShowMessage {
        public string ChamberNotice { get; set; }
        public IEnumerable<ChamberCarouse> ChamberCarouse { get; set; }
        public string ChamberCommand { get; set; }
        public IEnumerable<RecommendedChamberView> RecommendedChamber { get; set; }
    }

    public class RecommendedChamberView {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public int ChannelId { get; set; }
        public string ChannelName { get; set; }
    }

    public class ContactChat {
        public int Id { get; set; }
        public DateTime ChatTime { get; set; }
        public int SenderId { get; set; }
        public int ReceiverId { get; set; }
        public string Content { get; set; }
        public string Sender_NickName { get; set; }
        public string Receiver_NickName { get; set; }
        public bool IsNew { get; set; }
        public List<string> Pictures { get; set; }
    }

    public class ChamberChat {
        public DateTime SendTime { get; set; }
        public int ChamberId { get; set; }
        public int UserId { get; set; }
        public string Message { get; set; }
        public string Nickname { get; set; }
        public List<string> Pictures { get; set; }
    }

    /// <summary>
    /// 邀请某用户进入聊天室的频道（ChamberManager.ChamberInvite 的参数）。
    /// </summary>
    public class ChamberInvitationMessage {
        public int UserId { get; set; }
        public ChamberView ChamberView { get; set; }
        public int ChannelId { get; set; }
        public string ChannelName { get; set; }
    }

    /// <summary>
    /// 聊天室（C）的用户档案（U）。
    /// </summary>
    public class SerializedChamberUser {
        public int C { get; set; }
        public List<ChamberUserView> U { get; set; }
    }

    public class ContactSearchResult {
        public List<RecommendedChamberView> ChamberSearchResult { get; set; }
        public List<Contact> ContactList { get; set; }
    }

    public class ChamberUser {
        public int Id { get; set; }
        public byte[] Portrait { get; set; }
    }

    public class ChamberSearchRequest {
        public string Name { get; set; }
    }

    public class ContactGetMessageObject {
        public string PromoteMessage { get; set; }
    }

    /// <summary>
    /// ADD_CONTACT 回复的种类。
    /// </summary>
    public static class MessageEnum {
        public const string REFUSE = "REFUSE";
        public const string WAIT = "WAIT";
        public const string HANDLE = "HANDLE";
        public const string ALL = "ALL";
        public const string DUPLICATE = "DUPLICATE";
    }

    /// <summary>
    /// 注册结果；出错时 ACTION_RESULT_OK__MAP 加错误号为系统消息号。
    /// </summary>
    public enum ActionResultEnum : uint {
        OK = 0,
        ACTION_RESULT_OK__MAP = 0x2000
    }

    public enum ActionsEnum {
        Request
    }

    public enum RequestEnum {
        Pending
    }

    /// <summary>
    /// VALIDATE_OK is 0, the default value of a new field of this type.
    /// </summary>
    public enum Result : uint {
        VALIDATE_OK
    }

    public enum Gender {
        UNKNOWN
    }

    public enum SocketState {
        /// <summary>
        /// Closed is 0, so a new field of this type starts as Closed.
        /// </summary>
        Closed,
        Connected
    }

    /// <summary>
    /// Backed by a byte, with Default 0, InLine 1 and Ready 2 in declaration order.
    /// </summary>
    public enum InLineTypeEnum : byte {
        Default,
        InLine,
        Ready
    }

    /// <summary>
    /// 系统消息的含义（SET_OFFLINE、REAL_NAME_CERTIFICATION）与展现形式的标志（TIP_*，AlertCode2）。
    /// </summary>
    public enum OfflineNoticeMap : uint {
        /// <summary>
        /// The TIP_* members are single bits 1, 2 and 4 that can be combined, e.g. 0x05 for a
        /// dialog plus a message. REAL_NAME_CERTIFICATION at 0x10 lies outside those bits.
        /// SET_OFFLINE is zero, so it cannot be detected as a set bit.
        /// </summary>
        SET_OFFLINE = 0,
        REAL_NAME_CERTIFICATION = 0x10,
        TIP_DIALOG = 0x01,
        TIP_NOTIFY = 0x02,
        TIP_MESSAGE = 0x04
    }

    public enum MessageType {
        CONTACT,
        CHAMBER
    }

    public class TipMessageView {
        public uint Variation { get; set; }
        public string Title { get; set; }
        public uint Summary { get; set; }
        public string Icon { get; set; }
        public MessageType ContentType { get; set; }
        public string ContentDisplayName { get; set; }
        public DateTime MessageTime { get; set; }
        public int NewMessageNumber { get; set; }
    }

    /// <summary>
    /// 离线消息的发送者号：含 IsChamber 时其余位是聊天室号。
    /// </summary>
    [Flags]
    public enum ChamberMessageFlag {
        /// <summary>
        /// Bit 30 marks a chamber sender, and the sign bit stays clear, so a flagged id is still a
        /// positive int.
        /// </summary>
        IsChamber = 0x40000000
    }

    public static class ChamberMessageFlagExtensions {
        public static int ToChamberId(this ChamberMessageFlag flag) {
            // Clears only the IsChamber bit and keeps the rest, e.g. 0x40000007 gives 7. A value
            // without the bit is returned unchanged.
            return (int)(flag & ~ChamberMessageFlag.IsChamber);
        }
    }
}
