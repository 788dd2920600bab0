/*
 * Numbers message kinds in blocks whose high byte names the area: 0x00 protocol, 0x01 account,
 * 0x02 contact, 0x03 chamber and scene, and 0x04 gallery. A member without a value counts on by
 * one from the one before, so inserting a member inside a block shifts every later value in that
 * block.
 */
namespace Torridex.Service.Data {

    public enum MessageCode {
        //Protocol
        VersionCheck = 0x0001,
        Forward,
        Group,
        GetSystemTime,
        HolePunching,
        FileTransfer,
        KeyAgreement,
        RecordingGold,
        ChangePassword,
        PeerConnected,

        //Account
        Signin = 0x0101,
        Signout,
        Signup,

        //Contact
        ContactSearch = 0x0201,
        AddContact,
        GetContactList,
        GetContactStatus,
        SetContactStatus,
        DeleteContact,
        SetPersonalProfile,
        GetContactProfile,
        GetPortrait,
        SendContactMessage,
        UpdateContactComment,
        UpdateContactGroup,
        RenameContactGroup,
        GetOfflineMessage,

        //Chamber
        CreateChamber = 0x0301,
        GetChamberList,
        EnterChamber,
        LeaveChamber,
        
        ChamberSearch,
        /// <summary>
        /// Set to 0x0307 right after ChamberSearch (0x0305), so no member takes 0x0306.
        /// </summary>
        SetChamberUser = 0x0307,
        SetChamberUserStatus,
        SendChamberMessage,
        GetRecommendedChamberList,
        GetChamberUserPortrait,
        GetChamberUserProfile,
        GetChamberProfile,
        DisbandChamber,
        GetChamberChannelList,
        AddChamberRole,
        RemoveChamberRole,

        //Virtual Scene
        EnterVirtualScene = 0x0320,
        /// <summary>
        /// Counts on from EnterVirtualScene (0x0320) to 0x0321; the chamber run ends at
        /// RemoveChamberRole (0x0311), leaving 0x0312 to 0x031F unassigned.
        /// </summary>
        LeaveVirtualScene,
        SendActorBehavior,
        UpdateAvatar,
        CreateChamberChannel,
        ChangeChamberChannel,
        DeleteChamberChannel,
        ChamberInvite,
        RequestEnterChamber,

        /// <summary>
        /// Has no explicit value, so the count goes on from RequestEnterChamber (0x0328) and this
        /// member is 0x0329.
        /// </summary>
        UpdateChamberProfile,
        UpdateChamberChannelProfile,
        GetChamberCreator,
        ChamberKick,
        ChamberPetition,
        GetChamberBlacklist,
        RemoveChamberBlacklist,
        GetChamberPetition,
        AllowChamberPetition,
        DisjoinChamber,
        GetChamberShowMessage,
        AddChamberAuto,
        ChangeChamberChannelSort,

        //Special Gallery
        UpdateGalleryElements = 0x0401,
        GetGalleryElements,
        UpdateGalleryData,
        SetGalleryAll,
        DeleteGalleryPicture,
        UploadMicroblogImage,
        ShareGalleryEmbeddedMedia,
        FinishShareEmbeddedMedia

    }
}
