namespace Torridex.Service.Data {

	/// <summary>
	/// Not [Flags] attribute, not BitVector32 usage here.
	/// </summary>
    public enum ChamberAccess {
        Public = 0,//Default Value
        /// <summary>
        /// Member and Password take 1 and 2 from declaration order.
        /// </summary>
        Member,
        Password
    }
}
