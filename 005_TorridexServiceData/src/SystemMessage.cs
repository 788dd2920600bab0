namespace Torridex.Service.Data {

	/// <summary>
	/// Values 1 and 2 coincide with Message VersionCheck and Forward.
	/// </summary>
	public enum SystemMessage {
		None = 0,
		ConnectionAttemptFailed = 1,
		ConnectionRequestAccepted = 2
	}
}
