using System;
namespace Torridex.Service.Data {

	/// <summary>
	/// Backed by long; for example, Click | Activated equals 5.
	/// </summary>
	[Flags]
	public enum ChamberUrlBehavior : long {
        None = 0x0L,//Default value that means singlely status
        //Use link access
        Click = 0x1L,
        //Jump link by moving actor
        Approach = 0x1L << 1,
        //Jump link by active session
        Activated = 0x1L << 2
	}
}
