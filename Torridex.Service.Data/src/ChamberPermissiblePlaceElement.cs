using System;
namespace Torridex.Service.Data {

	/// <summary>
	/// Bits combine; for example, Picture | Video is 0x9 (9).
	/// </summary>
	[Flags]
	public enum ChamberPermissiblePlaceElement {
        None = 0x0,//Default value that means singlely status
        Picture = 0x1,
        Url = 0x1 << 1,
        Audio = 0x1 << 2,
        Video = 0x1 << 3
	}
}
