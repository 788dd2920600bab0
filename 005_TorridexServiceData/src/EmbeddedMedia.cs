namespace Torridex.Service.Data {

    /// <summary>
    /// None is 0, so an unassigned field reads as no media.
    /// </summary>
    public enum EmbeddedMedia {
        None = 0,
        Url,
        Audio,
        Video,
    }
}
