namespace Torridex.Service.Data {

    /// <summary>
    /// Sequential, not bits: Url is 2, Audio 3, Video 4, unlike the flags enum.
    /// </summary>
    public enum ChamberPlaceElement {
        None = 0x0,//Default value that means singlely status
        Picture = 0x1,
        Url,
        Audio,
        Video
    }
}
