namespace Torridex.Service.Data {

    public enum ContactStatus {//user can't set this status [mean temporail status that is set by server]
        Offline = 0,
        Hide,
        AwayFromKeyboard,   //user set
        Busy,               //user set
        /// <summary>
        /// Online is 4; Offline is 0, the default.
        /// </summary>
        Online,             //user set
        /// <summary>
        /// 在线(手机在线)
        /// </summary>
        OnlineMobile,       //user set
    }

}
