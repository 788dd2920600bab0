/*
 * Decodes one kind of server reply per method and hands it to the UI. Each handler reads its
 * payload from the reply body and then raises SuccessOperation with the matching
 * SuccessOperationType and the decoded values as arguments. Image replies first save the picture
 * through SaveImage and pass on its number and path. Any exception inside a handler is caught and
 * logged under the handler's name, no event follows, and so the UI hears nothing about a bad
 * reply.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Torridex.Service.Data;

namespace Torridex.Client
{
    public partial class Net
    {
        /// <summary>
        /// 上传全部 GIF 的结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UploadAllGIFStateHandle(BinaryReader reader)
        {
            try
            {
                // The reply body is a single Int32, read as four little-endian bytes, and it
                // reaches subscribers boxed as args[0].
                var result = reader.ReadInt32();
                RaiseSuccessOperation(SuccessOperationType.UploadAllGIFState, result);
                return;
            }
            catch
            {
                // A short or malformed body throws inside the read. The catch only logs, so
                // subscribers waiting for UploadAllGIFState are never called for this reply.
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 删除的 GIF 列表
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DeleteGIFListHandle(BinaryReader reader)
        {
            try
            {
                // ReadLines decodes the list of deleted GIFs, and its result is handed on
                // unchanged, with no copying or filtering here.
                var result = reader.ReadLines();
                RaiseSuccessOperation(SuccessOperationType.DeleteGIFList, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 上传单个 GIF（聊天表情自定义框）的结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UploadSingleGIFStateHandle(BinaryReader reader)
        {
            try
            {
                // The layout matches the all-GIF reply, a single Int32 status, but it is reported
                // as UploadSingleGIFState so subscribers can tell the two uploads apart.
                var result = reader.ReadInt32();
                RaiseSuccessOperation(SuccessOperationType.UploadSingleGIFState, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 上传自定义表情的结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UploadCustomStateHandle(BinaryReader reader)
        {
            try
            {
                // This is another Int32 status. Nothing here checks its value, so subscribers must
                // interpret it.
                var result = reader.ReadInt32();
                RaiseSuccessOperation(SuccessOperationType.UploadCustomState, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 联系人聊天中的大图片
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void PictureShowInContactHandle(BinaryReader reader)
        {
            try
            {
                // The whole ImageMessage is read first, so a truncated body fails before anything
                // is written to disk.
                var image = reader.ReadMessage<ImageMessage>();
                var path = SaveImage(image.Data);
                // Subscribers get args[0] = image.Number and args[1] = the path of a new file in
                // CACHE_TEMP whose name is 20 random characters.
                RaiseSuccessOperation(SuccessOperationType.PictureShowInContact, image.Number, path);
                return;
            }
            catch
            {
                // A SaveImage failure, such as a full disk or denied access, is also caught here,
                // so no event is raised for this picture.
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 聊天室中的大图片
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void PictureShowInChamberHandle(BinaryReader reader)
        {
            try
            {
                // The steps match the contact picture and only the event type differs, so one
                // subscriber can tell the two cases apart by SuccessOperationType.
                var image = reader.ReadMessage<ImageMessage>();
                var path = SaveImage(image.Data);
                RaiseSuccessOperation(SuccessOperationType.PictureShowInChamber, image.Number, path);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 上传单张图片的结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UploadImageStateHandle(BinaryReader reader)
        {
            try
            {
                // The single-image upload status is one Int32, passed on as args[0].
                var result = reader.ReadInt32();
                RaiseSuccessOperation(SuccessOperationType.UploadImageState, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 服务器返回的被裁剪聊天室图片
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void CaptureChamberStateHandle(BinaryReader reader)
        {
            try
            {
                // The cropped image is saved like any other picture, and each reply writes a new
                // file rather than overwriting an earlier capture.
                var image = reader.ReadMessage<ImageMessage>();
                var path = SaveImage(image.Data);
                RaiseSuccessOperation(SuccessOperationType.CaptureChamberState, image.Number, path);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 取得权限的结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void PermissionObtainHandle(BinaryReader reader)
        {
            try
            {
                // The flag is read with ReadBool and boxed as args[0], so subscribers unbox it as
                // a bool.
                var result = reader.ReadBool();
                RaiseSuccessOperation(SuccessOperationType.PermissionObtain, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 查询到的权限
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void PermissionQueryHandle(BinaryReader reader)
        {
            try
            {
                // Unlike the obtain and setting replies, which carry a flag, the permission
                // arrives as an Int32, so subscribers must unbox an int here.
                var result = reader.ReadInt32();
                RaiseSuccessOperation(SuccessOperationType.PermissionQuery, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 设置权限的结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SettingPermissionHandle(BinaryReader reader)
        {
            try
            {
                // The setting result is a single flag, passed on as args[0].
                var result = reader.ReadBool();
                RaiseSuccessOperation(SuccessOperationType.SettingPermission, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 聊天室信笺
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ChamberPaperHandle(BinaryReader reader)
        {
            try
            {
                // ReadUTF8 gives the letter text, which is passed on as args[0] with no length or
                // content check here.
                var result = reader.ReadUTF8();
                RaiseSuccessOperation(SuccessOperationType.ChamberPaper, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 添加表情的结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddExpressionHandle(BinaryReader reader)
        {
            try
            {
                // The add result is a single flag.
                var result = reader.ReadBool();
                RaiseSuccessOperation(SuccessOperationType.AddExpression, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 删除表情类别的结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DeleteExpressionTypeHandle(BinaryReader reader)
        {
            try
            {
                // The flag is passed on as is, and whether the type was really removed is left to
                // the subscriber.
                var result = reader.ReadBool();
                RaiseSuccessOperation(SuccessOperationType.DeleteExpressionType, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 已安装的表情
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ExpressionInstalledHandle(BinaryReader reader)
        {
            try
            {
                // The installed expressions arrive as lines and are passed through unchanged.
                var result = reader.ReadLines();
                RaiseSuccessOperation(SuccessOperationType.ExpressionInstalled, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 推荐的表情
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SuggestExpressionHandle(BinaryReader reader)
        {
            try
            {
                // The suggested expressions come in the same line-list form as the installed ones.
                var result = reader.ReadLines();
                RaiseSuccessOperation(SuccessOperationType.SuggestExpression, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 置顶的表情
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ExpressionTheTopHandle(BinaryReader reader)
        {
            try
            {
                // The pinned expressions come as lines, in the order ReadLines returns them.
                var result = reader.ReadLines();
                RaiseSuccessOperation(SuccessOperationType.ExpressionTheTop, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 取消置顶表情的结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DeleteTopExpressionHandle(BinaryReader reader)
        {
            try
            {
                // Unpinning reports only a flag, so subscribers that need the new pinned list must
                // ask for it separately.
                var result = reader.ReadBool();
                RaiseSuccessOperation(SuccessOperationType.DeleteTopExpression, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 兑换码兑换的结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void CodeRedemptionHandle(BinaryReader reader)
        {
            try
            {
                // Redemption returns text rather than a flag, and the string goes to subscribers
                // as args[0].
                var result = reader.ReadUTF8();
                RaiseSuccessOperation(SuccessOperationType.CodeRedemption, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 以兑换码添加表情的结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddExpressionByGiftCodeHandle(BinaryReader reader)
        {
            try
            {
                // The gift-code add result is a flag.
                var result = reader.ReadBool();
                RaiseSuccessOperation(SuccessOperationType.AddExpressionByGiftCode, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 删除兑换码添加的表情的结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DeleteExpressionByGiftCodeHandle(BinaryReader reader)
        {
            try
            {
                // The gift-code delete result is a flag.
                var result = reader.ReadBool();
                RaiseSuccessOperation(SuccessOperationType.DeleteExpressionByGiftCode, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 以内部兑换码添加表情的结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddExpressionByGiftCodeInternalHandle(BinaryReader reader)
        {
            try
            {
                // The internal gift-code add result is a flag and is reported under its own event
                // type.
                var result = reader.ReadBool();
                RaiseSuccessOperation(SuccessOperationType.AddExpressionByGiftCodeInternal, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 删除内部兑换码添加的表情的结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DeleteExpressionByGiftCodeInternalHandle(BinaryReader reader)
        {
            try
            {
                // The internal gift-code delete result is a flag.
                var result = reader.ReadBool();
                RaiseSuccessOperation(SuccessOperationType.DeleteExpressionByGiftCodeInternal, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 记录后的金币数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void RecordingGoldHandle(BinaryReader reader)
        {
            try
            {
                // The gold count arrives as an Int32 and is boxed as args[0].
                var result = reader.ReadInt32();
                RaiseSuccessOperation(SuccessOperationType.RecordingGold, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 设置聊天室公告板
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetChamberBoardHandle(BinaryReader reader)
        {
            try
            {
                // The body is never read, so any reply under this code counts as completion.
                // finishflag is set before the message is raised, so a SystemMessageRaised
                // subscriber already sees it as true. No SuccessOperation event follows, only the
                // code (OPERATION_COMPLETE, null).
                finishflag = true;
                RaiseSystemMessage(Constants.OPERATION_COMPLETE);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 聊天室是否加密（有密码）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ChamberEncryptedHandle(BinaryReader reader)
        {
            try
            {
                // The flag saying whether the chamber has a password is passed on as args[0].
                var result = reader.ReadBool();
                RaiseSuccessOperation(SuccessOperationType.ChamberEncrypted, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 能否进入聊天室
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void EnterChamberCheckHandle(BinaryReader reader)
        {
            try
            {
                // The check result is a single flag.
                var result = reader.ReadBool();
                RaiseSuccessOperation(SuccessOperationType.EnterChamberCheck, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 邀请外部用户进入聊天室
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void EnterChamberOutsideHandle(BinaryReader reader)
        {
            try
            {
                // The whole invitation object goes to subscribers as args[0] rather than being
                // split into fields.
                var message = reader.ReadMessage<ChamberInvitationMessage>();
                RaiseSuccessOperation(SuccessOperationType.EnterChamberOutside, message);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 以兑换码添加表情后刷新的表情
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ExpressionByGiftCodeWithRefreshHandle(BinaryReader reader)
        {
            try
            {
                // The refreshed expressions after a gift-code add arrive as lines and are passed
                // through unchanged.
                var result = reader.ReadLines();
                RaiseSuccessOperation(SuccessOperationType.ExpressionByGiftCodeWithRefresh, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 删除兑换码表情后刷新的表情
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DeleteExpressionByGiftCodeWithRefreshHandle(BinaryReader reader)
        {
            try
            {
                // The refreshed expressions after a gift-code delete arrive in the same line form.
                var result = reader.ReadLines();
                RaiseSuccessOperation(SuccessOperationType.DeleteExpressionByGiftCodeWithRefresh, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 分享的兑换码
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ShareRedemptionCodeHandle(BinaryReader reader)
        {
            try
            {
                // The shared code arrives as text in args[0].
                var result = reader.ReadUTF8();
                RaiseSuccessOperation(SuccessOperationType.ShareRedemptionCode, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 删除兑换码的结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DeleteRedemptionCodeHandle(BinaryReader reader)
        {
            try
            {
                // The delete result is a flag.
                var result = reader.ReadBool();
                RaiseSuccessOperation(SuccessOperationType.DeleteRedemptionCode, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 兑换码分享成功
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ShareRedemptionSuccessHandle(BinaryReader reader)
        {
            try
            {
                // The success reply carries text, passed on as args[0].
                var result = reader.ReadUTF8();
                RaiseSuccessOperation(SuccessOperationType.ShareRedemptionSuccess, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 表情添加成功
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ExpressAddSuccessHandle(BinaryReader reader)
        {
            try
            {
                // The method is named ExpressAddSuccessHandle, but the event it raises is
                // ExpressionAddSuccess, with the flag as args[0].
                var result = reader.ReadBool();
                RaiseSuccessOperation(SuccessOperationType.ExpressionAddSuccess, result);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 收到的图片存入缓存目录，返回其路径。
        /// </summary>
        string SaveImage(byte[] data)
        {
            // CreateDirectory does nothing if the folder already exists, so every image can call
            // it.
            Directory.CreateDirectory(Constants.CACHE_TEMP);
            // The name is 20 random characters with no extension, and the file goes straight into
            // CACHE_TEMP.
            var path = Path.Combine(Constants.CACHE_TEMP, Util.RandomStringGenerator(20));
            // WriteAllBytes creates the file or overwrites one with the same name, and null data
            // throws, which sends the calling handler to its catch.
            File.WriteAllBytes(path, data);
            return path;
        }
    }
}
