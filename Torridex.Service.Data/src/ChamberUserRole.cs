namespace Torridex.Service.Data {
    public enum ChamberUserRole : short {
        Creator,//Creater of the chamber
        Manager,//Supermanager of the chamber
        Member, //Normal freedom user in the chamber
        ChannelManager, //Manager of the chamber's channel.        
        /// <summary>
        /// Creator through ChannelManager are 0 to 3; Visitor jumps to 256.
        /// </summary>
        Visitor = 0x100//Visitor to enter the scene temporail and leave with expire
    }
}
