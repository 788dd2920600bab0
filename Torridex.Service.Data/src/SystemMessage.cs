namespace Torridex.Service.Data {

	/// <summary>
	/// 系统消息（SYSTEM_MESSAGE）：AlertCode1 为内容（0x10 实名认证），AlertCode2 为展现形式的标志
	/// （OfflineNoticeMap.TIP_DIALOG / TIP_NOTIFY / TIP_MESSAGE）。
	/// </summary>
	public class SystemMessage {
		public uint AlertCode1 { get; set; }
		public uint AlertCode2 { get; set; }
		public uint AlertCode3 { get; set; }
		public uint AlertCode4 { get; set; }
	}
}
