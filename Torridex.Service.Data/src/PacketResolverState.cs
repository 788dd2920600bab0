/*
 * Two packet-reading states: GetLength (0, the default) and GetData.
 */
namespace Torridex.Service.Data {

	public enum PacketResolverState {
		GetLength,
		GetData
	}
}
