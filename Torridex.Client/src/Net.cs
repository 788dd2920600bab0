/*
 * Holds the request senders and reply handlers for the modules ProcessMessage dispatches, plus the
 * framing for outgoing data. Senders write their fields through m.Writer and then call SetMessage
 * with a MessageCode. SetMessage(Message) encodes the message, appends the pending m.ms bytes,
 * encrypts the result with the shared key, and writes a big-endian length and the ciphertext under
 * a lock. Handlers read reply fields in the order they were written, update the local database,
 * GlobalDataSingleton and BufferedData, and report through RaiseSuccessOperation or
 * RaiseSystemMessage, often on a task. Requests whose reply lacks their arguments store them in
 * GlobalDataSingleton.Waiters under their MessageCode, and the handler reads them back from there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using Torridex.Service.Data;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Data.SqlServerCe;
using System.Threading.Tasks;
using Torridex.Security;
using Torridex.Service;

namespace Torridex.Client
{
    public partial class Net
    {
        #region 密钥交换处理
        /// <summary>
        /// Handles both halves of the RSA key exchange, chosen by message.State bits. A PublicKey
        /// message without EncryptedSharedKey carries the peer's key: it is stored for that user,
        /// and this side's SharedKey is RSA-encrypted with it and sent back. An EncryptedSharedKey
        /// message is followed in the same body by a BinaryDataMessage holding a key encrypted to
        /// our account key pair; that key is decrypted and stored as the user's SharedKey. For user
        /// id 0 either result also becomes configuration.SharedKey, the key all packets use. When
        /// no account is logged in, nothing happens.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void KeyAgreementHandle(BinaryReader reader)
        {
            var message = reader.ReadMessage<KeyAgreementMessage>();
            if (message == null) return;
            var userId = message.UserId;
            LogFile.WriteLine("处理密钥交换");

            if (m.HasLoginAccount)
            {
                // State is a flag set. PublicKey set with EncryptedSharedKey clear takes this
                // branch. Any message with EncryptedSharedKey set takes the next branch, even if
                // PublicKey is set as well.
                if ((message.State & KeyAgreementStateEnum.PublicKey) > 0 &&
                    ((message.State & KeyAgreementStateEnum.EncryptedSharedKey) == 0))
                {
                    /* 发起者发送公钥并接收响应者返回的公钥 */
                    var key = message.Key;
                    var privateKey = AsymmetricEncryptionUtility.Rsa.DecodePrivateKeyCrtKey(key);
                    var publicKey = AsymmetricEncryptionUtility.Rsa.DecodePublicKey(key);

                    // An existing entry only gets new RSA keys and keeps its SharedKey, so a
                    // repeated exchange with the same user sends the same shared key again. A new
                    // entry starts from our account key pair.
                    if (CryptographyDictionary.ContainsKey(message.UserId))
                    {
                        var crypto = CryptographyDictionary[message.UserId];
                        crypto.PublicKey = publicKey;
                        crypto.PrivateKey = privateKey;
                    }
                    else
                    {
                        CryptographyDictionary.Add(message.UserId, new NetCryptography(m.LoginAccount.RsaKeyPair)
                            {
                                PublicKey = publicKey,
                                PrivateKey = privateKey,
                            });
                    }
                    // The reply encrypts this side's SharedKey bytes with the key the sender
                    // supplied. KeyAgreementSendPrivateKey sends it as an EncryptedSharedKey
                    // message followed by the data.
                    KeyAgreementSendPrivateKey(message.UserId, message.Key.Encrypt(CryptographyDictionary[message.UserId].SharedKey.ToBytes()));
                    // 0 是与服务器的交换：其共享密钥即连接的密钥；与联系人的只记在其 NetCryptography 中
                    if (message.UserId == 0)
                        Manager.m.configuration.SharedKey = CryptographyDictionary[message.UserId].SharedKey;
                }
                else if ((message.State & KeyAgreementStateEnum.EncryptedSharedKey) > 0)
                {
                    /* 响应者使用发起者端提供的密钥对加密响应者端的共享密钥 */
                    var privateKey = AsymmetricEncryptionUtility.Rsa.DecodePrivateKeyCrtKey(m.LoginAccount.RsaKeyPair);
                    // The entry for this user is replaced outright, dropping any earlier keys,
                    // before the received shared key is stored on it.
                    var publicKey = AsymmetricEncryptionUtility.Rsa.DecodePublicKey(m.LoginAccount.RsaKeyPair);
                    CryptographyDictionary[message.UserId] = new NetCryptography(m.LoginAccount.RsaKeyPair) { PublicKey = publicKey, PrivateKey = privateKey };

                    // The encrypted key is a second message in the same body, right after the
                    // KeyAgreementMessage. This matches the layout KeyAgreementSendPrivateKey
                    // writes.
                    var eskMessage = reader.ReadMessage<BinaryDataMessage>();
                    // Decrypted with the account key pair, and the plaintext bytes are converted
                    // by ToAsInt32 into the Int32 shared key.
                    var sharedKey = RealExperienceSecurityService.DecryptionRsaPkcs8(m.LoginAccount.RsaKeyPair, eskMessage.Data).ToAsInt32();
                    LogFile.WriteLine("接收到发起者发送的共享密钥");
                    CryptographyDictionary[userId].SharedKey = sharedKey;
                    if (userId == 0)
                        Manager.m.configuration.SharedKey = sharedKey;
                }
                return;
            }
        }
        #endregion

        /// <summary>
        /// 通知局域网内的客户端有嵌入媒体加入
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FinishShareEmbeddedMedia(int chamberId)
        {
            // Sends only the chamber id. The FINISHSHAREEMBEDDEDMEDIA reply is one Int32, raised
            // unchanged by the handler below.
            m.Writer.Write(chamberId);
            SetMessage(MessageCode.FinishShareEmbeddedMedia);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void FinishShareEmbeddedMediaHandle(BinaryReader reader)
        {
            try
            {
                // A body shorter than four bytes throws here and is ignored by the empty catch, so
                // nothing is raised for it.
                RaiseSuccessOperation(SuccessOperationType.FinishShareEmbeddedMedia, reader.ReadInt32());
            }
            catch
            {
            }
        }

        /// <summary>
        /// 聊天室分享图片到图厅
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShareGalleryEmbeddedMedia(int chamberId, int channelId, int number)
        {
            // Chamber, channel and picture number go as three Int32 values. The reply handled by
            // ShareGalleryEmbeddedMediaHandle has six fields.
            m.Writer.Write(chamberId);
            m.Writer.Write(channelId);
            m.Writer.Write(number);
            SetMessage(MessageCode.ShareGalleryEmbeddedMedia);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ShareGalleryEmbeddedMediaHandle(BinaryReader reader)
        {
            // C# evaluates call arguments left to right. The reads therefore follow the field
            // order in the comment below: four Int32 values, an Int64 and a bool.
            try
            {
                // 聊天室、频道、编号、分享者、同步时间、立即显示
                RaiseSuccessOperation(SuccessOperationType.ShareGalleryEmbeddedMedia, reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt64(), reader.ReadBool());
            }
            catch
            {
                ;
            }

        }

        /// <summary>
        /// 修改聊天室两个频道位置
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeChamberChannelSort(int channelId1, int channelId2)
        {
            // Both channel ids are written in the order given.
            m.Writer.Write(channelId1);
            m.Writer.Write(channelId2);
            SetMessage(MessageCode.ChangeChamberChannelSort);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UploadMicroblogImage(string filename)
        {
            // The whole file is read into memory and sent in one ImageMessage. File.ReadAllBytes
            // throws for a missing or locked file, and that exception reaches the caller.
            m.Writer.WriteMessage(new ImageMessage { Data = File.ReadAllBytes(filename) });
            SetMessage(MessageCode.UploadMicroblogImage);
        }

        /// <summary>
        /// 服务端发送预定义的信息展示
        /// </summary>
        /// <param name="chamberId"></param>
        public void GetChamberShowMessage(int chamberId)
        {
            // Builds the show message locally by calling the handler with a null reader, and no
            // request goes out.
            GetChamberShowMessageHandle(null);
        }

        /// <summary>
        /// Assembles a ChamberShowMessage from local data and never touches the reader, which is
        /// why the null call above works. The notice is a constant, and the carousel comes from
        /// BufferedData strings. The command comes from OtherData, and the recommended chambers
        /// come from channel data reloaded from CHAMBER_CHANNEL. The result is stored in
        /// BufferedData and raised. Any failure shows the server-connection error box.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetChamberShowMessageHandle(BinaryReader reader)
        {
            try
            {
                var chamberShowMessage = new ChamberShowMessage();
                chamberShowMessage.ChamberNotice = Constants.CHAMBER_NOTICE;
                // Each row is split on ';': part 0 becomes the image and part 1 the URL. For
                // example 'a.png;b' gives Image 'a.png' and Url 'b'. The query is lazy, so the
                // split runs when ChamberCarouse is enumerated.
                chamberShowMessage.ChamberCarouse = from row in Manager.m.BufferedData.ChamberCarouseObject.CHAMBER_CAROUSE_RESOUCES_LIST
                                                    select new ChamberCarouse() { Image = row.Split(';')[0], Url = row.Split(';')[1] };

                chamberShowMessage.ChamberCommand = GlobalDataSingleton.GetInstance().OtherData.ChamberCommend;


                // 获取全站频道信息
                using (SqlCeConnection cnn = Manager.local_connection_setting.getSqlCeConnection())
                {
                    cnn.Open();
                    // Every CHAMBER_CHANNEL row is converted and registered with
                    // ChamberChannelManager. This refreshes DataDictionary before the ranking
                    // below reads it.
                    using (SqlCeCommand command = new SqlCeCommand("SELECT * From CHAMBER_CHANNEL", cnn))
                    {
                        SqlCeDataReader reader1 = command.ExecuteReader();
                        while (reader1.Read())
                        {
                            var cp = ChamberChannelManager.GetInstance().DBReaderToChamberPasswordStruct(reader1);
                            ChamberChannelManager.GetInstance().SetChamberPasswordStruct(cp);
                        }
                    }
                }

                // Ranks entries by how many items each DataDictionary value holds, largest first,
                // and shows the first item of each. This query is lazy too, so it reflects
                // DataDictionary at the time it is enumerated.
                chamberShowMessage.RecommendedChamber = from row in ChamberChannelManager.GetInstance().DataDictionary
                                                        orderby row.Value.Count descending
                                                        select new RecommendedChamberView()
                                                        {
                                                            Id = row.Value[0].Id,
                                                            Name = row.Value[0].Name,
                                                            Icon = row.Value[0].Icon,
                                                            ChannelId = row.Value[0].ChannelId,
                                                            ChannelName = row.Value[0].ChannelName
                                                        };

                Manager.m.BufferedData.SetChamberShowMessage(chamberShowMessage);

                RaiseSuccessOperation(SuccessOperationType.GetChamberShowMessage, Manager.m.BufferedData.ChamberShowMessage);
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                MessageBoxEx.Show(Constants.SERVER_CONNECTION_ERROR);
            }
        }

        /// <summary>
        /// 组长设置特殊图片
        /// </summary>
        public void SetSpecialGalleryGlobal(int chamberId, int channelId, int token)
        {
            // Chamber, channel and token go as Int32 values. The reply, read by
            // SetSpecialGalleryGlobalHandle, is a single Int32 cast to PictureFrameState.
            m.Writer.Write(chamberId);
            m.Writer.Write(channelId);
            m.Writer.Write(token);
            SetMessage(MessageCode.SetGalleryAll);
        }

        /// <summary>
        /// Saves the returned image under a random 20-character name in the microblog cache folder,
        /// creating the folder if needed. The image's Number and the new path are raised together.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UploadMicroblogImageHandle(BinaryReader reader)
        {
            try
            {
                var image = reader.ReadMessage<ImageMessage>();
                Directory.CreateDirectory(Constants.CACHE_TEMP_MICROBLOG_MY_MEDIA_IMAGE);
                // The folder constant is joined to the name by plain concatenation, not
                // Path.Combine, so it has to end with a path separator for the file to land inside
                // the folder.
                string path = Constants.CACHE_TEMP_MICROBLOG_MY_MEDIA_IMAGE + Util.RandomStringGenerator(20);
                File.WriteAllBytes(path, image.Data);
                RaiseSuccessOperation(SuccessOperationType.UploadMicroblogImage, image.Number, path);
                return;

            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
		/// 删除图厅图片
		/// </summary>
		public void DeleteGalleryPicture(int chamberId, int channelId, int number)
        {
            m.Writer.Write(chamberId);
            m.Writer.Write(channelId);
            m.Writer.Write(number);
            SetMessage(MessageCode.DeleteGalleryPicture);
        }

        /// <summary>
        /// 全部相框的锁定、解锁或清除（回复：PictureFrameState 的值）。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetSpecialGalleryGlobalHandle(BinaryReader reader)
        {
            // There is no try here. A short body throws up to ProcessMessage, whose catch discards
            // it, and nothing is raised.
            RaiseSuccessOperation(SuccessOperationType.SetGalleryAll, (PictureFrameState)reader.ReadInt32());
        }

        /// <summary>
        /// Receives a gallery picture as a grid of image pieces and writes each piece to its own
        /// file in CACHE_TEMP. The row,col map goes to Clipboard.SetImageLorden, the frame's
        /// updated time is stamped in SPECIAL_GALLERY, and the gallery is requested again. Chamber
        /// and channel come from CurrentChamber, not the reply, so they must still match the
        /// gallery being updated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateGalleryDataHandle(BinaryReader reader) {
            LogFile.WriteLine("UpdateGalleryDataHandle");
            // 取出路径并存储
            var preferencePath = Constants.CACHE_TEMP;
            Directory.CreateDirectory(preferencePath);

            var chamberId = GlobalDataSingleton.GetInstance().CurrentChamber.Id;
            var channelId = GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId;
            var number = reader.ReadInt32();

            var picDict = new Dictionary<string, string>();


            // Layout: an Int32 row count; per row, an Int32 column count; per cell, an Int32
            // length and that many bytes. Map keys look like '0,2' for row 0, column 2.
            var spriteRowCount = reader.ReadInt32();
            for (int i = 0; i < spriteRowCount; ++i)
            {
                var spriteColCount = reader.ReadInt32();
                for (int j = 0; j < spriteColCount; ++j)
                {
                    int length = reader.ReadInt32();
                    byte[] imageBytes = reader.ReadBytes(length);
                    // Every piece gets a new GUID file name, so repeated updates never overwrite
                    // files from earlier ones.
                    string filename = Path.Combine(Constants.CACHE_TEMP, Guid.NewGuid().ToString());
                    FileStream fs = new FileStream(filename, FileMode.Create);
                    fs.Write(imageBytes, 0, imageBytes.Length);
                    fs.Close();
                    picDict.Add(i.ToString() + "," + j.ToString(), filename);
                }
            }

            Clipboard.SetImageLorden(picDict);
            using (DataAccessEmbeddedDB dao = new DataAccessEmbeddedDB())
            {
                // Only the timestamp changes. If no row exists for this chamber, channel and
                // number, the UPDATE matches nothing. GetGalleryElementsHandle with a null reader
                // inserts one row per frame.
                dao.Insert("UPDATE SPECIAL_GALLERY SET updated=getdate() WHERE chamberId=@chamberId and channelId=@channelId and number=@number",
                    new SqlParameterEx("@chamberId", GlobalDataSingleton.GetInstance().CurrentChamber.Id),
                    new SqlParameterEx("@channelId", GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId),
                    new SqlParameterEx("@number", number)
                    );
            }
            // Asks for the same chamber and channel again, so GetGalleryElementsHandle rebuilds
            // the element list from the server's reply.
            GetGalleryElements(chamberId, channelId);
        }

        /// <summary>
        /// The reply carries only the picture number. The handler clears hasImage and stamps
        /// updated in SPECIAL_GALLERY for the current chamber and channel, blanks the frame in an
        /// open scene through AppCore, and raises a notice on a thread-pool task.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DeleteGalleryPictureHandle(BinaryReader reader)
        {
            var number = reader.ReadInt32();

            using (DataAccessEmbeddedDB dao = new DataAccessEmbeddedDB())
            {
                dao.Insert("UPDATE SPECIAL_GALLERY SET hasImage='' ,updated=getdate() WHERE chamberId=@chamberId and channelId=@channelId and number=@number",
                    new SqlParameterEx("@chamberId", GlobalDataSingleton.GetInstance().CurrentChamber.Id),
                    new SqlParameterEx("@channelId", GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId),
                    new SqlParameterEx("@number", number)
                    );
            }

            // 打开着的聊天室：场景中这个相框换成空白的（ChamberManager.DeleteGalleryPicture）
            var current = GlobalDataSingleton.GetInstance().CurrentChamber;
            // The scene change runs only when this chamber's data is loaded in
            // ChamberManager.ChamberDataList.
            if (ChamberManager.ChamberDataList.ContainsKey(current.Id))
                AppCore.SyncInvoke(new ThreadStart(() => ChamberManager.DeleteGalleryPicture(current.Id, current.ChannelId, number)), false);
            // The notice is raised from a thread-pool task rather than on the receive thread.
            Task.Run(() => RaiseSystemMessage(Constants.CHAMBER_DELETED));

        }

        /// <summary>
        /// The body is empty: ADD_CHAMBER_AUTO packets are dispatched here and have no effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddChamberAutoHandle(BinaryReader reader)
        {

        }

        /// <summary>
        /// 更新图厅数据
        /// </summary>
        /// <param name="sg">图厅数据</param>
        /// <param name="updatedPicture">更新图片的名字（含频道信息）</param>
        public void UpdateGalleryData(SpecialGallery sg, string updatedPicture)
        {
            // Chamber and channel come from CurrentChamber, followed by the frame number and the
            // updated picture's name in UTF-8. sg supplies only the number.
            m.Writer.Write(GlobalDataSingleton.GetInstance().CurrentChamber.Id);
            m.Writer.Write(GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId);
            m.Writer.Write(sg.Number);
            m.Writer.WriteUTF8(updatedPicture);
            SetMessage(MessageCode.UpdateGalleryData);
        }

        /// <summary>
        /// 获得聊天室图厅数据
        /// </summary>
        /// <request>
        /// <param name="int">chamberId</param>
        /// <param name="int">channelId</param>
        /// </request>
        /// <response>
        /// <param name="List<SpecialGallery>"></param>
        /// </response>
        public void GetGalleryElements(int chamberId, int channelId)
        {
            // The reply replaces the stored gallery of the current channel in
            // GetGalleryElementsHandle.
            m.Writer.Write(chamberId);
            m.Writer.Write(channelId);
            SetMessage(MessageCode.GetGalleryElements);
        }

        /// <summary>
        /// Builds the gallery element list for the current chamber and channel. A non-null reader
        /// takes the list from the reply; a null reader builds it from the local SPECIAL_GALLERY
        /// table. The channel's saved password is read from CHAMBER_CHANNEL first. The list is
        /// stored on a new ChamberChannel handed to ChamberChannelManager, then raised.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetGalleryElementsHandle(BinaryReader reader)
        {
            try
            {
                var allGElements = new List<SpecialGallery>();
                ChamberChannel cc = new ChamberChannel() { ID = GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId, ChamberID = GlobalDataSingleton.GetInstance().CurrentChamber.Id };
                using (DataAccessEmbeddedDB dao = new DataAccessEmbeddedDB())
                {
                    var ret = dao.GetData("select password from CHAMBER_CHANNEL where channelId = @channelId and chamberId = @chamberId", new SqlParameterEx("@channelId", GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId),
                        new SqlParameterEx("@chamberId", GlobalDataSingleton.GetInstance().CurrentChamber.Id));

                    // Convert.ToString gives an empty string when GetData returns null, so
                    // Password is never null here.
                    cc.Password = Convert.ToString(ret);

                    if (reader != null)
                    {
                        // Per element: number, x, y and z as Int32 values, then the updated date
                        // as UTF-8 text. HasImage is false only when that text equals the fixed
                        // no-image date string, and true for any other date.
                        var chamberGalleryElementCounter = reader.ReadInt32();
                        allGElements = new List<SpecialGallery>();
                        foreach (var i in Enumerable.Range(0, chamberGalleryElementCounter))
                        {
                            var number = reader.ReadInt32();
                            var x = reader.ReadInt32();
                            var y = reader.ReadInt32();
                            var z = reader.ReadInt32();
                            var date = reader.ReadUTF8();
                            allGElements.Add(new SpecialGallery()
                            {
                                Focus = Float3.Value(x, y, z),
                                Number = number,
                                GallerySceneId = number,
                                Title = number.ToString(),
                                OverlapTime = 1000,
                                Updated = date,
                                HasImage = (date != "2048-01-01 00:00:00.000")
                            });
                        }
                    }
                    else
                    {
                        cc.Password = Convert.ToString(ret);

                        // Reads frames 1 to 25 one at a time. A frame without a row gets one
                        // inserted, so later UPDATEs in UpdateGalleryDataHandle and
                        // DeleteGalleryPictureHandle have a row to change.
                        for (int i = 1; i < 26; ++i)
                        {
                            Object obj = dao.GetData("select updated from SPECIAL_GALLERY where chamberId = @chamberId and channelId = @channelId and number = @number", new SqlParameterEx("@chamberId", GlobalDataSingleton.GetInstance().CurrentChamber.Id),
                                new SqlParameterEx("@channelId", GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId), new SqlParameterEx("@number", i));
                            if (obj == null)
                            {
                                // 第一次读这个频道的图厅：写入空相框（updated 为 2048 年，没有图片）
                                dao.Insert("INSERT INTO SPECIAL_GALLERY (chamberId, channelId, number) VALUES (@chamberId, @channelId, @number)", new SqlParameterEx("@chamberId", GlobalDataSingleton.GetInstance().CurrentChamber.Id),
                                    new SqlParameterEx("@channelId", GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId), new SqlParameterEx("@number", i));
                                obj = new DateTime(2048, 1, 1);
                            }
                            var updated = (DateTime)obj;
                            // Frames sit on a 5 by 5 grid at ((i-1)/5, (i-1)%5, 0). Frame 1 is at
                            // (0,0,0), frame 7 at (1,1,0) and frame 25 at (4,4,0). HasImage
                            // depends only on the year of updated.
                            allGElements.Add(new SpecialGallery()
                                {
                                    Focus = Float3.Value((i - 1) / 5, (i - 1) % 5, 0),
                                    Number = i,
                                    GallerySceneId = i,
                                    Title = i.ToString(),
                                    OverlapTime = 1000,
                                    Updated = updated.ToString(),
                                    HasImage = (updated.Year != 2048)
                                });
                        }
                    }
                }

                // The ChamberChannel built above carries only ids, password and gallery, and this
                // object is what SetChamberPasswordStruct receives.
                cc.SpecialGallery = allGElements;
                ChamberChannelManager.GetInstance().SetChamberPasswordStruct(cc);
                RaiseSuccessOperation(SuccessOperationType.GetGalleryElements, allGElements);
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateGalleryElementsHandle(BinaryReader reader)
        {
            // Raises UpdateGalleryElements without reading any of the body.
            RaiseSuccessOperation(SuccessOperationType.UpdateGalleryElements);
        }

        /// <summary>
        /// 聊天室管理员放弃
        /// </summary>
        /// <param name="chamberId"></param>
        public void DisjoinChamber(int chamberId)
        {
            m.Writer.Write(chamberId);
            SetMessage(MessageCode.DisjoinChamber);
        }

        /// <summary>
        /// 查看聊天室申请
        /// </summary>
        /// <param name="chamberId"></param>
        public void GetChamberPetition(int chamberId)
        {
            m.Writer.Write(chamberId);
            SetMessage(MessageCode.GetChamberPetition);
        }

        /// <summary>
        /// Reply: an Int32 count followed by that many Int32 user ids. The list is raised on a
        /// thread-pool task, and the log line may run before the raise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetChamberPetitionHandle(BinaryReader reader)
        {
            try
            {
                var chamberPetition = new List<int>();
                int count = reader.ReadInt32();
                foreach (var i in Enumerable.Range(0, count))
                {
                    chamberPetition.Add(reader.ReadInt32());
                }

                Task.Run(() => RaiseSuccessOperation(SuccessOperationType.GetChamberPetition, chamberPetition));
                Log("GetChamberPetition OK!");
                return;
            }
            catch (Exception e)
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        /// <summary>
        /// 查看聊天室黑名单
        /// </summary>
        /// <param name="chamberId"></param>
        public void GetChamberBlacklist(int chamberId)
        {
            m.Writer.Write(chamberId);
            SetMessage(MessageCode.GetChamberBlacklist);
        }

        /// <summary>
        /// Each entry holds a user id, start and end DateTimes and a one-byte reason. All four are
        /// read to reach the next entry, but only the user ids go into the raised list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetChamberBlacklistHandle(BinaryReader reader)
        {
            try
            {
                var chamberBlackList = new List<int>();
                int passiveUserId = 0;
                DateTime startTime = new DateTime();
                DateTime endTime = new DateTime();
                int reason = 0;

                int count = reader.ReadInt32();
                foreach (var i in Enumerable.Range(0, count))
                {
                    passiveUserId = reader.ReadInt32();
                    startTime = reader.ReadDateTime();
                    endTime = reader.ReadDateTime();
                    reason = reader.ReadByte();

                    chamberBlackList.Add(passiveUserId);
                }

                Task.Run(() => RaiseSuccessOperation(SuccessOperationType.GetChamberBlackList, chamberBlackList));

                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        /// <summary>
        /// 允许聊天室申请
        /// </summary>
        /// <param name="chamberId"></param>
        public void AllowChamberPetition(int chamberId, List<int> petitions)
        {
            // The chamber id is followed by the petitioner ids, each written with m.Writer.Write
            // inside WriteCollection.
            m.Writer.Write(chamberId);
            m.Writer.WriteCollection(petitions, m.Writer.Write);
            SetMessage(MessageCode.AllowChamberPetition);
        }

        /// <summary>
        /// 解除聊天室黑名单
        /// </summary>
        public void RemoveChamberBlacklist(int chamberId, List<int> frees)
        {
            // Same layout as AllowChamberPetition: the chamber id, then the user ids to release
            // through WriteCollection.
            m.Writer.Write(chamberId);
            m.Writer.WriteCollection(frees, m.Writer.Write);
            SetMessage(MessageCode.RemoveChamberBlacklist);
        }

        /// <summary>
        /// 申请加入聊天室
        /// </summary>
        public void ChamberPetition(int chamberId, string reason)
        {
            m.Writer.Write(chamberId);
            m.Writer.WriteUTF8(reason);
            SetMessage(MessageCode.ChamberPetition);
        }

        /// <summary>
        /// Applying shows the submitted notice, and any other state shows the other constant.
        /// finishflag is set before the notice is raised.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ChamberPetitionHandle(BinaryReader reader)
        {
            try
            {
                var message = reader.ReadMessage<ChamberPetitionMessage>();
                string message_string = "";

                if (message.State == ApplyingStateEnum.Applying)
                    message_string = Constants.CHAMBER_PETITION__SUBMITED;
                else
                    message_string = Constants.CHAMBER_PETITION__ALREADY_ADMIN;

                finishflag = true;
                RaiseSystemMessage(message_string);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        /// <summary>
        /// 踢聊天室人
        /// </summary>
        public void ChamberKick(int chamberId, int userId)
        {
            m.Writer.Write(chamberId);
            m.Writer.Write(userId);
            SetMessage(MessageCode.ChamberKick);
        }

        /// <summary>
        /// Reply: chamber id and kicked user id. When it is this account, the chamber is left
        /// through InvalidChamberUserHandle. When it is someone else, this client only shows the
        /// completion notice.
        /// </summary>
        void ChamberKickHandle(BinaryReader reader)
        {
            try
            {
                // 聊天室号、被踢的用户：是自己则离开这个聊天室
                var chamberId = reader.ReadInt32();
                var userId = reader.ReadInt32();
                if (userId == Manager.m.LoginAccount.Id)
                    new ChamberManager().InvalidChamberUserHandle(chamberId);
                else
                    RaiseSystemMessage(Constants.OPERATION_COMPLETE);
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        public void ChangePassword(string password)
        {
            // Sends the new password DES-CBC encrypted with CacheKeyDes as UTF-8 text.
            // ChangePasswordHandle later copies LoginAccount.Password into the remembered account,
            // so that field must already hold the new password when the reply arrives.
            m.Writer.WriteUTF8(RealExperienceSecurityService.EncryptionDesCbc(RealExperienceSecurityService.CacheKeyDes, 0, password));
            SetMessage(MessageCode.ChangePassword);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ChangePasswordHandle(BinaryReader reader)
        {
            try
            {
                finishflag = true;
                // 记住的密码换成新密码（保存形式），下次自动登录用
                var account = Settings.Instance.Accounts.Find(a => a.LoginName == m.LoginAccount.LoginName && a.IsRememberPassword);
                // The search matches the login name only among accounts with IsRememberPassword
                // set. A null result means no remembered password needs changing, and nothing is
                // saved.
                if (account != null)
                {
                    account.Password = m.LoginAccount.Password;
                    Settings.Instance.Save();
                }
                RaiseSystemMessage(Constants.OPERATION_COMPLETE);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        /// <summary>
        /// 查找聊天室创建者信息
        /// </summary>
        public void GetChamberCreator(int chamberId)
        {
            m.Writer.Write(chamberId);
            SetMessage(MessageCode.GetChamberCreator);
        }

        /// <summary>
        /// Reply: the creator's user id as Int32 and the nickname as UTF-8, raised together.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetChamberCreatorHandle(BinaryReader reader)
        {
            try
            {
                var userId = reader.ReadInt32();
                var nickname = reader.ReadUTF8();
                RaiseSuccessOperation(SuccessOperationType.GetChamberCreator, userId, nickname);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        /// <summary>
        /// 更改聊天室频道配置
        /// </summary>
        public void UpdateChamberChannelProfile(int channelId, string name, string comment, int scene, int color, int access, int userLimit, string password)
        {
            // Field order: channelId, name, comment, scene, color, access and userLimit, then
            // password. Numbers are Int32 values and strings are UTF-8.
            m.Writer.Write(channelId);
            m.Writer.WriteUTF8(name);
            m.Writer.WriteUTF8(comment);
            m.Writer.Write(scene);
            m.Writer.Write(color);
            m.Writer.Write(access);
            m.Writer.Write(userLimit);
            m.Writer.WriteUTF8(password);
            SetMessage(MessageCode.UpdateChamberChannelProfile);
        }

        /// <summary>
        /// The reply body is not read. Its arrival alone sets finishflag and shows the completion
        /// notice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateChamberChannelProfileHandle(BinaryReader reader)
        {
            try
            {
                finishflag = true;
                RaiseSystemMessage(Constants.OPERATION_COMPLETE);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        /// <summary>
        /// 更改聊天室基本信息
        /// </summary>
        public void UpdateChamberProfile(int chamberId, string name, string comment, int category0, int category1, int category2, string icon)
        {
            m.Writer.Write(chamberId);
            m.Writer.WriteUTF8(name);
            m.Writer.WriteUTF8(comment);
            m.Writer.Write(category0);
            m.Writer.Write(category1);
            m.Writer.Write(category2);
            // The icon goes as ASCII, unlike the UTF-8 name and comment.
            m.Writer.WriteASCII(icon);
            SetMessage(MessageCode.UpdateChamberProfile);
        }

        /// <summary>
        /// As with the channel profile, the reply's contents are ignored and only completion is
        /// reported.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateChamberProfileHandle(BinaryReader reader)
        {
            try
            {
                finishflag = true;
                RaiseSystemMessage(Constants.OPERATION_COMPLETE);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        /// <summary>
        /// Sends the code with no fields.
        /// </summary>
        public void RecordingGold()
        {
            SetMessage(MessageCode.RecordingGold);
        }

        /// <summary>
        /// 向用户发送消息邀请该用户加入某聊天室
        /// </summary>
        public void ChamberInvite(int userId, ChamberView chamberView, int channelId, string channelName)
        {
            // The whole invitation goes as one ChamberInvitationMessage. The receiving handler
            // reads the same type and raises it.
            m.Writer.WriteMessage(new ChamberInvitationMessage { UserId = userId, ChamberView = chamberView, ChannelId = channelId, ChannelName = channelName });
            SetMessage(MessageCode.ChamberInvite);
        }

        /// <summary>
        /// There is no try here. A decode failure propagates to ProcessMessage and is discarded.
        /// The raise runs on a thread-pool task.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ChamberInviteHandle(BinaryReader reader)
        {
            var message = reader.ReadMessage<ChamberInvitationMessage>();
            Task.Run(() => RaiseSuccessOperation(SuccessOperationType.ChamberInvite, message));
            return;
        }

        /// <summary>
        /// 删除聊天室某个频道
        /// </summary>
        public void DeleteChamberChannel(int chamberId, int channelId)
        {
            // The pair [chamberId, channelId] is stored in Waiters first, because
            // DeleteChamberChannelHandle reads the ids from there, not from the reply. A second
            // delete sent before the first reply overwrites the entry, so both replies act on the
            // latest pair.
            GlobalDataSingleton.GetInstance().Waiters[MessageCode.DeleteChamberChannel] = new[] { chamberId, channelId };
            m.Writer.Write(chamberId);
            m.Writer.Write(channelId);
            SetMessage(MessageCode.DeleteChamberChannel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void DeleteChamberChannelHandle(BinaryReader reader)
        {
            try
            {
                // Success is raised before the local row and the open window are updated.
                RaiseSuccessOperation(SuccessOperationType.DeleteChamberChannel);
                int[] ids;
                // Without a Waiters entry, nothing local changes. With one, the row leaves
                // CHAMBER_CHANNEL and the open chamber drops the channel through
                // AppCore.SyncInvoke.
                if (GlobalDataSingleton.GetInstance().Waiters.TryGetValue(MessageCode.DeleteChamberChannel, out ids))
                {
                    using (var dao = new DataAccessEmbeddedDB())
                        dao.Insert("DELETE FROM CHAMBER_CHANNEL WHERE chamberId = @chamberId AND ChannelId = @channelId", new SqlParameterEx("@chamberId", ids[0]), new SqlParameterEx("@channelId", ids[1]));
                    AppCore.SyncInvoke(new ThreadStart(() => new ChamberManager().DeleteChamberChannel(ids[0], ids[1])), false);
                }
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        /// <summary>
        /// 修改聊天室频道
        /// </summary>
        public void ChangeChamberChannel(int chamberId, int channelId, string password)
        {
            // The typed password is sent here, but the reply handler saves a password only when
            // ChamberManager.ChannelPasswordList holds one for the channel.
            m.Writer.Write(chamberId);
            m.Writer.Write(channelId);
            m.Writer.WriteUTF8(password);
            SetMessage(MessageCode.ChangeChamberChannel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ChangeChamberChannelHandle(BinaryReader reader)
        {
            try
            {
                // 聊天室号、频道号、结果（0 已换到这个频道，1 频道已满，2 密码不对）；换频道时用的密码记入 CHAMBER_CHANNEL
                var chamberId = reader.ReadInt32();
                var channelId = reader.ReadInt32();
                var result = reader.ReadByte();
                string password;
                // The pending password is removed whatever the result. After a failure, a retry
                // has to add it to ChannelPasswordList again.
                ChamberManager.ChannelPasswordList.TryRemove(channelId, out password);
                ChamberData cd;
                // Result 0 with the chamber open sets CurrentChamber and cd.ChannelId to the new
                // channel and marks exactly that channel Entered. Result 0 for a chamber that is
                // not open changes nothing. Result 1 calls ChamberChannelFull directly rather than
                // through SyncInvoke.
                if (result == 0 && ChamberManager.ChamberDataList.TryGetValue(chamberId, out cd))
                {
                    // 当前聊天室与频道成对记下（图厅按这一对读写）
                    GlobalDataSingleton.GetInstance().CurrentChamber.Id = chamberId;
                    GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId = cd.ChannelId = channelId;
                    foreach (var channel in cd.ChannelViewerSource)
                        channel.Entered = channel.ID == channelId;
                    ChamberChannel saved;
                    // A remembered password is stored both in memory and in CHAMBER_CHANNEL.
                    // SetChamberChannels copies it forward when the channel list is refreshed.
                    if (password != null && ChamberChannelManager.GetInstance().ChamberChannels.TryGetValue(channelId, out saved))
                        saved.Password = password;
                    if (password != null)
                        using (var dao = new DataAccessEmbeddedDB())
                            dao.Insert("UPDATE CHAMBER_CHANNEL SET password = @password WHERE chamberId = @chamberId AND ChannelId = @channelId", new SqlParameterEx("@password", password), new SqlParameterEx("@chamberId", chamberId), new SqlParameterEx("@channelId", channelId));
                    ChamberManager.ChangeChamberChannel(chamberId);
                }
                else if (result == 1)
                    new ChamberManager().ChamberChannelFull(chamberId);
                else if (result == 2)
                {
                    // 记下的密码不对了（频道的密码已改）：忘掉它，下次换频道时重新问
                    ChamberChannel saved;
                    // Clearing it in memory and in the table makes SetChamberChannels carry the
                    // empty value forward too.
                    if (ChamberChannelManager.GetInstance().ChamberChannels.TryGetValue(channelId, out saved))
                        saved.Password = "";
                    using (var dao = new DataAccessEmbeddedDB())
                        dao.Insert("UPDATE CHAMBER_CHANNEL SET password = '' WHERE chamberId = @chamberId AND ChannelId = @channelId", new SqlParameterEx("@chamberId", chamberId), new SqlParameterEx("@channelId", channelId));
                    AppCore.SyncInvoke(new ThreadStart(() => new ChamberManager().InvalidChamberChannelPassword(chamberId)), false);
                }
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 创建聊天室频道
        /// </summary>
        public void CreateChamberChannel(int chamberId, string channelName)
        {
            // The name goes into CreateChamberWaiter and the chamber id into Waiters, because the
            // reply carries only the new ChannelId. Two creates in flight share these slots, so
            // the second overwrites the first.
            GlobalDataSingleton.GetInstance().CreateChamberWaiter = channelName;
            GlobalDataSingleton.GetInstance().Waiters[MessageCode.CreateChamberChannel] = new[] { chamberId };
            m.Writer.Write(chamberId);
            m.Writer.WriteUTF8(channelName);
            SetMessage(MessageCode.CreateChamberChannel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void CreateChamberChannelHandle(BinaryReader reader)
        {
            try
            {
                var message = reader.ReadMessage<ChamberChannelMessage>();
                finishflag = true;

                // Indexing Waiters throws KeyNotFoundException when no create was recorded. The
                // catch below handles it, and nothing is added or raised.
                var chamberId = GlobalDataSingleton.GetInstance().Waiters[MessageCode.CreateChamberChannel][0];
                ChamberChannelManager.GetInstance().AddChamberChannel(chamberId, GlobalDataSingleton.GetInstance().CreateChamberWaiter, message.ChannelId);
                RaiseSuccessOperation(SuccessOperationType.CreateChamberChannel, message, chamberId);
                RaiseSystemMessage(Constants.PROMOTE_CREATE_CHAMBER_CHANNEL);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        /// <summary>
        /// 获取聊天室频道列表
        /// </summary>
        public void GetChamberChannelList(int chamberId)
        {
            // The chamber id is kept in Waiters for SetChamberChannels, because the reply lists
            // channels without naming the chamber.
            GlobalDataSingleton.GetInstance().Waiters[MessageCode.GetChamberChannelList] = new[] { chamberId };
            m.Writer.Write(chamberId);
            SetMessage(MessageCode.GetChamberChannelList);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetChamberChannelListHandle(BinaryReader reader)
        {
            try
            {
                var chamberChannelList = new List<ChamberChannelView>();
                // Per channel: Int32 id, ASCII name and a bool telling whether it has a password.
                // The count is read once, when the range is built.
                foreach (var i in Enumerable.Range(0, reader.ReadInt32()))
                {
                    chamberChannelList.Add(new ChamberChannelView
                    {
                        ChannelId = reader.ReadInt32(),
                        ChannelName = reader.ReadASCII(),
                        HasPassword = reader.ReadBool(),
                    });
                }

                // The raise runs on a task while SetChamberChannels continues on this thread.
                // Listeners may therefore see the list before CHAMBER_CHANNEL is rewritten.
                Task.Run(() => RaiseSuccessOperation(SuccessOperationType.GetChamberChannelList, chamberChannelList));
                SetChamberChannels(GlobalDataSingleton.GetInstance().Waiters[MessageCode.GetChamberChannelList][0], chamberChannelList);
                return;

            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 解散聊天室
        /// </summary>
        public void DisbandChamber(int chamberId)
        {
            // The id is kept in Waiters because the handler reads the disbanded chamber from
            // there.
            GlobalDataSingleton.GetInstance().Waiters[MessageCode.DisbandChamber] = new[] { chamberId };
            m.Writer.Write(chamberId);
            SetMessage(MessageCode.DisbandChamber);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void DisbandChamberHandle(BinaryReader reader)
        {
            try
            {
                finishflag = true;
                // Closes the chamber locally and then sends GetChamberList, so the chamber list is
                // fetched again after the disband.
                new ChamberManager().InvalidChamberHandle(GlobalDataSingleton.GetInstance().Waiters[MessageCode.DisbandChamber][0]);
                GetChamberList();
                RaiseSystemMessage(Constants.OPERATION_COMPLETE);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        /// <summary>
        /// 获取离线消息数量
        /// </summary>
        public void GetOfflineMessage()
        {
            SetMessage(MessageCode.GetOfflineMessage);
        }

        /// <summary>
        /// Stores each offline message in the local database and sorts it into chamber, contact or
        /// stranger lists. The three lists are raised together on one task at the end.
        /// Response(VALIDATE_OK) is sent before anything is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetOfflineMessageHandle(BinaryReader reader)
        {
            try
            {
                LogFile.WriteLine("GetOfflineMessageHandle");
                Response(Result.VALIDATE_OK);
                var chatList = new List<ContactChat>();
                int index = 0;
                var strangerChatList = new List<ContactChat>();
                int strangerIndex = 0;
                var chamberChatList = new List<ChamberChat>();
                // Per entry: DateTime, sender Int32 and a blacklist bool, then an Int32 length and
                // that many content bytes. The loop moves on right after the bool for blacklisted
                // entries, so those entries are read as carrying no content.
                foreach (var i in Enumerable.Range(0, reader.ReadInt32()))
                {
                    var chatTime = reader.ReadDateTime();
                    var userId = reader.ReadInt32();
                    var isBlacklist = reader.ReadBool();
                    if (isBlacklist)
                        continue;
                    var content = reader.ReadBytes(reader.ReadInt32());
                    var cmc = ChatMessageContent.FromBytes(content);
                    // Only the name is decrypted with the shared key. The content is stored and
                    // raised as it arrived.
                    var nickname = RealExperienceSecurityService.DecryptionDesCbc(Manager.m.configuration.SharedKey, 0, cmc.Name);
                    cmc.Name = nickname;

                    // The sender field doubles as a flag word. With ChamberMessageFlag.IsChamber
                    // set it identifies a chamber, converted by ToChamberId; otherwise it is a
                    // user id.
                    if ((((ChamberMessageFlag)userId) & ChamberMessageFlag.IsChamber) != 0)
                    //聊天室消息
                    {
                        Log("chamberId" + userId);
                        var chamberId = ((ChamberMessageFlag)userId).ToChamberId();

                        using (var dao = new DataAccessEmbeddedDB())
                        {
                            // The row gets GetMax's result plus one as its number, giving a
                            // running sequence per chamber. If GetMax returns 4, the new row is
                            // numbered 5.
                            var number = dao.GetMax(
                                "chamberId", chamberId, "CHAMBERCHAT", new SqlParameterEx("@createTime", chatTime));
                            dao.Insert("INSERT INTO CHAMBERCHAT (chamberid,talker,createTime,content,nickname,number) Values (@chamberid,@talker,@createTime,@content,@nickname,@number)",
                                new SqlParameterEx("@chamberid", chamberId),
                                new SqlParameterEx("@talker", cmc.Id),
                                new SqlParameterEx("@createTime", chatTime),
                                new SqlParameterEx("@content", cmc.Content),
                                new SqlParameterEx("@nickname", cmc.Name),
                                new SqlParameterEx("@number", number + 1)
                                );
                        }

                        chamberChatList.Add(new ChamberChat
                        {
                            SendTime = chatTime,
                            ChamberId = chamberId,
                            UserId = cmc.Id,
                            Message = cmc.Content,
                            Nickname = cmc.Name
                        });
                    }
                    else
                    {
                        //好友聊天信息
                        if (GlobalDataSingleton.GetInstance().ContactList.Find(x => x.ID == userId) != null)
                        {
                            // Known contacts go to the per-account table CHAT followed by the
                            // account id; account 7 writes to CHAT7. The row's speaker is the
                            // sender.
                            using (var dao = new DataAccessEmbeddedDB())
                            {
                                var number = dao.GetMax(
                                    "speaker", userId, string.Format("CHAT{0}", Manager.m.LoginAccount.Id), new SqlParameterEx("@createTime", chatTime));
                                dao.Insert(string.Format("INSERT INTO CHAT{0} (speaker,createTime,content,nickname,number) VALUES (@speaker,@createTime,@content,@nickname,@number)", Manager.m.LoginAccount.Id),
                                    new SqlParameterEx("@speaker", userId),
                                    new SqlParameterEx("@createTime", chatTime),
                                    new SqlParameterEx("@content", cmc.Content),
                                    new SqlParameterEx("@nickname", cmc.Name),
                                    new SqlParameterEx("@number", number + 1)
                                    );
                            }

                            // Id is a running index within this batch, starting at 0. Contacts and
                            // strangers count separately.
                            chatList.Add(new ContactChat
                            {
                                Id = index++,
                                ChatTime = chatTime,
                                SenderId = userId,
                                ReceiverId = Manager.m.LoginAccount.Id,
                                Content = cmc.Content,
                                Sender_NickName = cmc.Name,
                                Receiver_NickName = "Anonymous",
                                IsNew = true
                            });
                        }
                        else
                        {
                            // Senders not in ContactList are stored in STRANGERCHAT, numbered per
                            // speaker the same way.
                            using (var dao = new DataAccessEmbeddedDB())
                            {
                                var number = dao.GetMax(
                                    "speaker", userId, "STRANGERCHAT", new SqlParameterEx("@createTime", chatTime));
                                dao.Insert(string.Format("INSERT INTO STRANGERCHAT (speaker,createTime,content,nickname,number) VALUES (@speaker,@createTime,@content,@nickname,@number)", Manager.m.LoginAccount.Id),
                                    new SqlParameterEx("@speaker", userId),
                                    new SqlParameterEx("@createTime", chatTime),
                                    new SqlParameterEx("@content", cmc.Content),
                                    new SqlParameterEx("@nickname", cmc.Name),
                                    new SqlParameterEx("@number", number + 1)
                                    );
                            }

                            strangerChatList.Add(new ContactChat
                            {
                                Id = strangerIndex++,
                                ChatTime = chatTime,
                                SenderId = userId,
                                ReceiverId = Manager.m.LoginAccount.Id,
                                Content = cmc.Content,
                                Sender_NickName = cmc.Name,
                                Receiver_NickName = "Anonymous",
                                IsNew = true
                            });

                        }
                    }
                }

                // Each list is raised only when it has entries, in the order contacts, chambers,
                // strangers.
                Task.Run(() =>
                {
                    if (chatList.Count > 0)
                        RaiseSuccessOperation(SuccessOperationType.GetContactMessage, chatList);
                    if (chamberChatList.Count > 0)
                        RaiseSuccessOperation(SuccessOperationType.GetChamberMessage, chamberChatList);
                    if (strangerChatList.Count > 0)
                        RaiseSuccessOperation(SuccessOperationType.GetStrangerMessage, strangerChatList);
                });
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 更改用户头像配置
        /// </summary>
        public void UpdateAvatar(long avatar)
        {
            // The avatar goes as a 64-bit value. The reply is a single bool.
            m.Writer.Write(avatar);
            SetMessage(MessageCode.UpdateAvatar);
        }

        /// <summary>
        /// There is no try here. A missing bool throws to ProcessMessage after finishflag and
        /// Response have already run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateAvatarHandle(BinaryReader reader)
        {
            finishflag = true;
            Response(Result.VALIDATE_OK);
            var result = reader.ReadBool();
            RaiseSuccessOperation(SuccessOperationType.UpdateAvatar, result);
            return;
        }

        /// <summary>
        /// 发送声道行为
        /// </summary>
        /// <param name="chamberId">聊天室ID</param>
        /// <param name="behavior">声道行为</param>
        /// <param name="position">当前位置</param>
        public void SendActorBehavior(int chamberId, CharactarBehavior behavior, Float3 position)
        {
            // Passes a null direction, so only the false flag goes out and no direction values
            // follow.
            SendActorBehavior(chamberId, behavior, position, null);
        }

        // 为了区分一个人在聊天室之间走动和进出聊天室
        public void SendActorBehavior(int chamberId, CharactarBehavior behavior, Float3 position, Float3? direction)
        {
            // Layout: chamber id, behavior as Int32, position X, Y and Z, a bool flag, and
            // direction X, Y and Z only when the flag is true. SendActorBehaviorHandle reads the
            // values with ReadSingle.
            m.Writer.Write(chamberId);
            m.Writer.Write((int)behavior);
            m.Writer.Write(position.X);
            m.Writer.Write(position.Y);
            m.Writer.Write(position.Z);
            m.Writer.WriteBool(direction.HasValue);
            if (direction.HasValue)
            {
                m.Writer.Write(direction.Value.X);
                m.Writer.Write(direction.Value.Y);
                m.Writer.Write(direction.Value.Z);
            }
            SetMessage(MessageCode.SendActorBehavior);
        }

        /// <summary>
        /// 别人的行为（服务器转发）：聊天室、用户、行为、位置、是否有方向、[方向]。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SendActorBehaviorHandle(BinaryReader reader)
        {
            // The incoming layout has a user id between chamber and behavior that
            // SendActorBehavior does not write; the rest matches. The optional direction follows
            // the same bool flag.
            var chamberId = reader.ReadInt32();
            var userId = reader.ReadInt32();
            var behavior = (CharactarBehavior)reader.ReadInt32();
            var position = Float3.Value(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            Float3? direction = null;
            if (reader.ReadBool())
                direction = Float3.Value(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            RaiseSuccessOperation(SuccessOperationType.SendActorBehavior, chamberId, userId, behavior, position, direction);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LeaveVirtualScene(int id)
        {
            // Both this and EnterVirtualScene send just the id as an Int32.
            m.Writer.Write(id);
            SetMessage(MessageCode.LeaveVirtualScene);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnterVirtualScene(int id)
        {
            m.Writer.Write(id);
            SetMessage(MessageCode.EnterVirtualScene);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RenameContactGroup(string oldGroupName, string newGroupName)
        {
            // The in-memory contacts and the CONTACT table are renamed right after the request is
            // written, without waiting for any answer.
            m.Writer.WriteUTF8(oldGroupName);
            m.Writer.WriteUTF8(newGroupName);
            SetMessage(MessageCode.RenameContactGroup);
            // 服务器不回复：分组的成员随之改名
            GlobalDataSingleton.GetInstance().ContactList.Where(x => x.GroupName == oldGroupName).ToList().ForEach(x => x.GroupName = newGroupName);
            using (var dao = new DataAccessEmbeddedDB())
            {
                // A single UPDATE moves every CONTACT row of the old group.
                dao.Insert("UPDATE CONTACT SET ContactGroup = @newGroupName WHERE ContactGroup = @oldGroupName", new SqlParameterEx("@newGroupName", newGroupName), new SqlParameterEx("@oldGroupName", oldGroupName));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateContactGroup(int userId, string groupName)
        {
            // The request is written before the local update. For an id not in ContactList the
            // Find below returns null and throws after sending, and the CONTACT row stays
            // unchanged.
            m.Writer.Write(userId);
            m.Writer.WriteUTF8(groupName);
            SetMessage(MessageCode.UpdateContactGroup);
            // 服务器不回复：联系人移入该分组，联系人树的分组随之重建
            GlobalDataSingleton.GetInstance().ContactList.Find(x => x.ID == userId).GroupName = groupName;
            using (var dao = new DataAccessEmbeddedDB())
            {
                dao.InsertOrUpdate("CONTACT", userId, new SqlParameterEx("@ContactGroup", groupName));
            }
            Manager.m.BufferedData.SetContactListStable(GlobalDataSingleton.GetInstance().ContactList);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateContactComment(int userId, string comment)
        {
            m.Writer.Write(userId);
            m.Writer.WriteUTF8(comment);
            SetMessage(MessageCode.UpdateContactComment);
            // 服务器不回复：备注记入本机的 CONTACT 表
            using (var dao = new DataAccessEmbeddedDB())
            {
                // InsertOrUpdate keys CONTACT by user id and sets only the comment.
                dao.InsertOrUpdate("CONTACT", userId, new SqlParameterEx("@Comment", comment));
            }
        }

        #region 去角色

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveChamberRole(int chamberId, int channelId, int userId)
        {
            m.Writer.Write(chamberId);
            m.Writer.Write(channelId);
            m.Writer.Write(userId);
            SetMessage(MessageCode.RemoveChamberRole);
        }

        /// <summary>
        /// The role is removed from the chamber's user data whoever the user is. Only when it is
        /// this account does the local role drop to Member.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void RemoveChamberRoleHandle(BinaryReader reader)
        {
            try
            {
                // 聊天室号、用户：回到成员
                var chamberId = reader.ReadInt32();
                var userId = reader.ReadInt32();
                new ChamberManager().RemoveChamberRole(chamberId, userId);
                if (userId == Manager.m.LoginAccount.Id)
                    ChamberManager.UpdateChamberRole(chamberId, (short)ChamberUserRole.Member);
                finishflag = true;
                RaiseSystemMessage(Constants.OPERATION_COMPLETE);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        #endregion

        #region 加角色

        /// <summary>
        /// The role goes as its Int32 value. The handler reads it back and narrows it to short.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddChamberRole(int chamberId, int channelId, int userId, ChamberUserRole role)
        {
            m.Writer.Write(chamberId);
            m.Writer.Write(channelId);
            m.Writer.Write(userId);
            m.Writer.Write((int)role);
            SetMessage(MessageCode.AddChamberRole);
        }

        /// <summary>
        /// Applies the new role to the chamber's user data, and to this account's own role when the
        /// user is this account. A Creator role on a chamber in Cache.Chamber.ChamberList triggers
        /// TransferChamberRole through AppCore.SyncInvoke.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddChamberRoleHandle(BinaryReader reader)
        {
            try
            {
                // 聊天室号、用户、新身份；成为拥有者是转让，聊天室列表和窗口换上新的拥有者
                var chamberId = reader.ReadInt32();
                var userId = reader.ReadInt32();
                var role = (short)reader.ReadInt32();
                new ChamberManager().AddChamberRole(chamberId, userId, role);
                if (userId == Manager.m.LoginAccount.Id)
                    ChamberManager.UpdateChamberRole(chamberId, role);
                ChamberView transferred;
                if (role == (short)ChamberUserRole.Creator && Cache.Chamber.ChamberList.TryGetValue(chamberId, out transferred))
                    AppCore.SyncInvoke(new ThreadStart(() => ChamberManager.TransferChamberRole(transferred)), false);
                finishflag = true;

                RaiseSystemMessage(Constants.OPERATION_COMPLETE);
                return;

            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        #endregion

        #region 获取系统时间

        /// <summary>
        /// Acknowledges with Response before the single DateTime is read and raised.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetSystemTimeHandle(BinaryReader reader)
        {
            try
            {
                Response(Result.VALIDATE_OK);
                RaiseSuccessOperation(SuccessOperationType.GetSystemTime, reader.ReadDateTime());
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        #endregion

        #region 聊天室聊天

        /// <summary>
        /// Name and content are DES-CBC encrypted with the shared key into a new
        /// ChatMessageContent, so the caller's cmc keeps its plain text. BallTarget carries the
        /// chamber id, which SendChamberMessageHandle reads back from the relayed message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendChamberMessage(int chamberId, DateTime sendTime, ChatMessageContent cmc, ChamberPermissiblePlaceElement place)
        {
            m.Writer.WriteMessage(new ChamberMessage
            {
                CreateTime = sendTime,
                Source = Manager.m.LoginAccount.Id,
                BallTarget = chamberId,
                Content = new ChatMessageContent
                {
                    Id = cmc.Id,
                    Name = RealExperienceSecurityService.EncryptionDesCbc(Manager.m.configuration.SharedKey, 0, cmc.Name),
                    Content = RealExperienceSecurityService.EncryptionDesCbc(Manager.m.configuration.SharedKey, 0, cmc.Content),
                    TextContentStyle = cmc.TextContentStyle
                }
            });
            // The place value follows the message as an Int32.
            m.Writer.Write((int)place);
            SetMessage(MessageCode.SendChamberMessage);
        }

        /// <summary>
        /// Profiles are applied only when the message and its U member are present. C and U go to
        /// BufferedData, to listeners and to ChamberManager, in that order. Response(VALIDATE_OK)
        /// is sent even when nothing was applied.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetChamberUserProfileHandle(BinaryReader reader)
        {
            try
            {
                var chamberUserProfile = reader.ReadMessage<SerializedChamberUser>();
                if (chamberUserProfile != null && chamberUserProfile.U != null)
                {
                    Manager.m.BufferedData.SetChamberUserProfiles(chamberUserProfile.C, chamberUserProfile.U);
                    RaiseSuccessOperation(SuccessOperationType.GetChamberUserProfile, chamberUserProfile.C, chamberUserProfile.U);
                    ChamberManager.SetChamberUserProfiles(chamberUserProfile.C, chamberUserProfile.U);
                }
                Response(Result.VALIDATE_OK);
                return;
            }
            catch (Exception e)
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        /// <summary>
        /// Reply: user id, then an Int32 length and the portrait bytes, cached in BufferedData and
        /// raised. The ChamberUser object only holds the id and bytes while that happens.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetChamberUserPortraitHandle(BinaryReader reader)
        {
            try
            {
                var cu = new ChamberUser();
                cu.Id = reader.ReadInt32();
                var partraitBytes = reader.ReadBytes(reader.ReadInt32());
                cu.Portrait = partraitBytes;
                Manager.m.BufferedData.SetChamberUserPortrait(cu.Id, partraitBytes);
                RaiseSuccessOperation(SuccessOperationType.GetChamberUserPortrait, cu.Id, partraitBytes);
                return;
            }
            catch (Exception e)
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        /// <summary>
        /// Handles a relayed chamber message. Content and nickname are decrypted with the shared
        /// key and stored in CHAMBERCHAT under the next per-chamber number. Attached pictures are
        /// saved, and a second row goes to CHAMBER_CHAT with the picture paths joined. The chat is
        /// then raised on a task. The pictures follow the ChamberMessage in the body, so they are
        /// read after it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SendChamberMessageHandle(BinaryReader reader)
        {
            try
            {
                var cm = reader.ReadMessage<ChamberMessage>();
                using (var dao = new DataAccessEmbeddedDB())
                {
                    var chatTime = cm.CreateTime;
                    var speaker = cm.Source;
                    var chamberId = cm.BallTarget;
                    var encrypted = cm.Content;
                    var content = RealExperienceSecurityService.DecryptionDesCbc(Manager.m.configuration.SharedKey, 0, encrypted.Content);
                    var nickname = RealExperienceSecurityService.DecryptionDesCbc(Manager.m.configuration.SharedKey, 0, encrypted.Name);
                    var pictures = new List<string>();
                    // Numbering matches GetOfflineMessageHandle: GetMax's result plus one, per
                    // chamber.
                    var number = dao.GetMax(
                        "chamberId", chamberId, "CHAMBERCHAT", new SqlParameterEx("@createTime", chatTime));
                    dao.Insert("INSERT INTO CHAMBERCHAT (chamberid,talker,createTime,content,nickname,number) Values (@chamberid,@talker,@createTime,@content,@nickname,@number)",
                        new SqlParameterEx("@chamberid", chamberId),
                        new SqlParameterEx("@talker", speaker),
                        new SqlParameterEx("@createTime", chatTime),
                        new SqlParameterEx("@content", content),
                        new SqlParameterEx("@nickname", nickname),
                        new SqlParameterEx("@number", number + 1)
                        );

                    var sendTime = chatTime;
                    var userId = speaker;

                    //聊天室图片
                    SaveMessagePictures(reader, pictures);

                    //向本地存储添加聊天室聊天记录
                    ChamberChat chamberChat = new ChamberChat();
                    chamberChat.SendTime = sendTime;
                    chamberChat.ChamberId = chamberId;
                    chamberChat.UserId = userId;
                    chamberChat.Message = content;
                    chamberChat.Nickname = nickname;
                    chamberChat.Pictures = pictures;

                    using (var cnn = Manager.local_connection_setting.getSqlCeConnection())
                    {
                        cnn.Open();
                        SqlCeCommand cmd = new SqlCeCommand("INSERT INTO CHAMBER_CHAT (SendTime,ChamberId,UserId,Message,Nickname,pictures) VALUES (@0,@1,@2,@3,@4,@5)", cnn);
                        cmd.Parameters.Add(new SqlCeParameter("@0", chamberChat.SendTime));
                        cmd.Parameters.Add(new SqlCeParameter("@1", chamberChat.ChamberId));
                        cmd.Parameters.Add(new SqlCeParameter("@2", chamberChat.UserId));
                        cmd.Parameters.Add(new SqlCeParameter("@3", chamberChat.Message));
                        cmd.Parameters.Add(new SqlCeParameter("@4", chamberChat.Nickname));
                        // The list of saved picture paths is stored as one string built by
                        // stringSplicingFromList.
                        cmd.Parameters.Add(new SqlCeParameter("@5", Torridex.Util.Util.stringSplicingFromList(chamberChat.Pictures)));
                        cmd.ExecuteNonQuery();
                    }

                    Task.Run(() => RaiseSuccessOperation(SuccessOperationType.GetChamberMessage, new List<ChamberChat> { chamberChat }));

                }
                return;
            }
            catch (Exception e)
            {
                EnterCostTimeLoggerWithSpikeDebug();

            }
        }

        /// <summary>
        /// Reads an Int32 count and, per picture, a UTF-8 source name and a length-prefixed byte
        /// block. Each picture is saved to CACHE_TEMP under a GUID name with the source's
        /// extension, and the path is appended to pictures. For example 'photo.jpg' becomes a GUID
        /// name ending in '.jpg'.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SaveMessagePictures(BinaryReader reader, List<string> pictures)
        {
            // Nothing is read when the list already has entries. Callers pass a new empty list;
            // otherwise the picture fields stay unread in the stream.
            if (pictures.Count == 0)
            {
                int count = reader.ReadInt32();
                const string savePath = Constants.CACHE_TEMP;
                // 图片路径（supports clipboard）
                Directory.CreateDirectory(savePath);
                foreach (var i in Enumerable.Range(0, count))
                {
                    // 检验Url是否已经写入数据库（保留用）
                    var url = reader.ReadUTF8();
                    // The length prefix is read first and then that many bytes. A count of 0 skips
                    // the loop and adds nothing.
                    var bytes = reader.ReadBytes(reader.ReadInt32());
                    // 保留图片的扩展名（显示时按它认出图片）
                    var newFileName = Path.Combine(savePath, Guid.NewGuid().ToString() + Path.GetExtension(url));
                    File.WriteAllBytes(newFileName, bytes);
                    pictures.Add(newFileName);


                }
            }
        }

        #endregion

        #region 取用户状态

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetChamberUserStatus(int userId, int chamberId)
        {
            // Writes user id and then chamber id.
            m.Writer.Write(userId);
            m.Writer.Write(chamberId);
            SetMessage(MessageCode.SetChamberUserStatus);
        }

        /// <summary>
        /// The incoming user is applied to the chamber through AppCore.SyncInvoke, not on the
        /// receive thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetChamberUserHandle(BinaryReader reader)
        {
            try
            {
                // 聊天室号（0 为所有聊天室）、进来的用户
                var chamberId = reader.ReadInt32();
                var user = reader.ReadMessage<ChamberUserView>();
                AppCore.SyncInvoke(new ThreadStart(() => new ChamberManager().SetChamberUser(chamberId, user)), false);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        void SetChamberUserStatusHandle(BinaryReader reader)
        {
            try
            {
                // 用户、状态、聊天室号（0 为所有聊天室）
                var userId = reader.ReadInt32();
                var status = (ContactStatus)reader.ReadInt32();
                var chamberId = reader.ReadInt32();
                // Zero is passed on as null rather than as a chamber id.
                new ChamberManager().SetChamberUserStatus(userId, status, chamberId == 0 ? (int?)null : chamberId);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }
        #endregion

        /// <summary>
        /// 聊天室搜索
        /// </summary>
        /// <param name="userId"></param>
        public void ChamberSearch(ChamberSearchRequest csr)
        {
            // The whole request object is sent as one message. The reply is a collection of
            // ChamberView.
            m.Writer.WriteMessage(csr);
            SetMessage(MessageCode.ChamberSearch);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ChamberSearchHandle(BinaryReader reader)
        {
            try
            {
                // 找到的聊天室
                RaiseSuccessOperation(SuccessOperationType.ChamberSearch, reader.ReadCollection(() => reader.ReadMessage<ChamberView>()));
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 离开聊天室
        /// </summary>
        /// <remarks>以聊天室Id作为通讯流量管道的通讯目的地代号</remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LeaveChamber(int id)
        {
            m.Writer.Write(id);
            SetMessage(MessageCode.LeaveChamber);
        }

        /// <summary>
        /// 进入聊天室
        /// </summary>
        /// <remarks>以聊天室Id作为通讯流量管道的通讯目的地代号</remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnterChamber(int chamberId)
        {
            // The shorter overloads default to channel 0 and then to a null password.
            EnterChamber(chamberId, 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnterChamber(int chamberId, int channelId)
        {
            EnterChamber(chamberId, channelId, null);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnterChamber(int chamberId, int channelId, string password)
        {
            // Only the chamber id goes into Waiters. EnterChamberHandle takes what it needs from
            // the reply's ChamberView and channel id.
            GlobalDataSingleton.GetInstance().Waiters[MessageCode.EnterChamber] = new[] { chamberId };
            m.Writer.Write(chamberId);
            m.Writer.Write(channelId);
            m.Writer.WriteUTF8(password);
            SetMessage(MessageCode.EnterChamber);
        }

        /// <summary>
        /// A chamber seen for the first time gets empty user, member and channel collections. It is
        /// also put into Cache.TemporaryChamber, where SetChamberChannels can find its view. An
        /// already loaded chamber keeps its users and only changes channel. The channel list
        /// request goes out before EnterChamber is raised.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void EnterChamberHandle(BinaryReader reader)
        {
            try
            {
                // 进入的聊天室（ChamberView）和频道号：记为当前聊天室，建立它的数据（已打开的换上频道），再取其频道列表；窗口由界面打开
                var cv = reader.ReadMessage<ChamberView>();
                var channelId = reader.ReadInt32();
                // The chained assignment sets Cache.Retention.ChamberId and CurrentChamber.Id to
                // the same id.
                GlobalDataSingleton.GetInstance().CurrentChamber.Id = Cache.Retention.ChamberId = cv.ID;
                GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId = channelId;
                ChamberData cd;
                if (!ChamberManager.ChamberDataList.TryGetValue(cv.ID, out cd))
                {
                    ChamberManager.ChamberDataList.Add(cv.ID, cd = new ChamberData { Id = cv.ID, UserViewerSource = new System.Collections.ObjectModel.ObservableCollection<ChamberUserView>(), MemberList = new List<ChamberUserView>(), ChannelViewerSource = new System.Collections.ObjectModel.ObservableCollection<ChamberChannel>() });
                    Cache.TemporaryChamber.ChamberList[cv.ID] = cv;
                }
                cd.ChannelId = channelId;
                cd.EnterState = ChamberEnterState.Entered;
                GetChamberChannelList(cv.ID);
                RaiseSuccessOperation(SuccessOperationType.EnterChamber, cv);
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 获取聊天室列表
        /// </summary>
        public void GetRecommendedChamberList()
        {
            // 3. 如果不是的话  生成聊天室列表信息（和客户端本地聊天室列表数据同步）
            GetRecommendedChamberListHandle(null);
        }

        /// <summary>
        /// 获取聊天室列表
        /// </summary>
        public void GetChamberList()
        {
            // Sends the code with no fields. GetChamberListHandle reads the reply as a collection
            // of ChamberView.
            SetMessage(MessageCode.GetChamberList);
        }

        /// <summary>
        /// Takes up to 26 CHAMBER_CHANNEL rows ordered by Count, highest first, caches them in
        /// BufferedData and raises them. A null reader marks a local call, so Response(VALIDATE_OK)
        /// is skipped. The reader's contents are never used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetRecommendedChamberListHandle(BinaryReader reader)
        {
            try
            {
                var recommendedChamberViewList = new List<RecommendedChamberView>();

                using (SqlCeConnection cnn = Manager.local_connection_setting.getSqlCeConnection())
                {
                    cnn.Open();
                    SqlCeCommand command = new SqlCeCommand("SELECT * From CHAMBER_CHANNEL order by Count desc", cnn);
                    SqlCeDataReader reader1 = command.ExecuteReader();
                    // Read runs before the count test, so with 26 rows already taken one more row
                    // is fetched and discarded before the loop stops.
                    while (reader1.Read() && recommendedChamberViewList.Count < 26)
                    {
                        var roomId = reader1.GetInt32(reader1.GetOrdinal("Id"));
                        var icon = reader1.GetString(reader1.GetOrdinal("Icon"));
                        var channelId = reader1.GetInt32(reader1.GetOrdinal("ChannelId"));
                        var name = reader1.GetString(reader1.GetOrdinal("Name"));
                        var chamberRow = new RecommendedChamberView() { Id = roomId, Name = name, ChannelId = channelId, Icon = icon };
                        recommendedChamberViewList.Add(chamberRow);
                    }
                }

                Manager.m.BufferedData.SetRecommendedChambers(recommendedChamberViewList);
                if (reader != null)
                    Response(Result.VALIDATE_OK);
                RaiseSuccessOperation(SuccessOperationType.GetRecommendedChamberList, recommendedChamberViewList);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetChamberListHandle(BinaryReader reader)
        {
            try
            {
                // 自己的聊天室（主页的聊天室树）
                RaiseSuccessOperation(SuccessOperationType.GetChamberList, reader.ReadCollection(() => reader.ReadMessage<ChamberView>()));
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        /// <summary>
        /// 频道列表的回复：写入 CHAMBER_CHANNEL（保留记下的频道密码），交给打开着的聊天室（频道的用户、在线人数、所在的频道）。
        /// </summary>
        void SetChamberChannels(int chamberId, List<ChamberChannelView> channelViews)
        {
            // The view is looked up in Cache.Chamber and then Cache.TemporaryChamber. Failing
            // both, a bare view holding only the id is used, and Name and Icon are stored as empty
            // strings.
            ChamberView cv;
            if (!Cache.Chamber.ChamberList.TryGetValue(chamberId, out cv) && !Cache.TemporaryChamber.ChamberList.TryGetValue(chamberId, out cv))
                cv = new ChamberView { ID = chamberId };
            ChamberData cd;
            // cd stays null when the chamber is not open. Its channels then get no users, zero
            // online and none marked Entered.
            ChamberManager.ChamberDataList.TryGetValue(chamberId, out cd);
            var channels = new List<ChamberChannel>();
            using (var dao = new DataAccessEmbeddedDB())
            {
                foreach (var view in channelViews)
                {
                    // SortID is the channel's position in the reply, starting at 0. A
                    // password-protected channel gets Access Password, and any other gets Public.
                    var channel = new ChamberChannel { ID = view.ChannelId, ChamberID = chamberId, Name = view.ChannelName, Icon = cv.Icon, SortID = channels.Count, Access = (int)(view.HasPassword ? ChamberAccess.Password : ChamberAccess.Public) };
                    if (cd != null)
                    {
                        channel.Users = new System.Collections.ObjectModel.ObservableCollection<ChamberUserView>(cd.UserViewerSource.Where(u => u.ChannelID == view.ChannelId));
                        channel.OnlineNumber = channel.Users.Count;
                        channel.Entered = view.ChannelId == cd.ChannelId;
                    }
                    // The saved password is read before the row is deleted and written into the
                    // new row, which keeps a remembered password across list refreshes. A missing
                    // row or NULL value becomes an empty string.
                    channel.Password = dao.GetData("SELECT password FROM CHAMBER_CHANNEL WHERE chamberId = @chamberId AND ChannelId = @channelId", new SqlParameterEx("@chamberId", chamberId), new SqlParameterEx("@channelId", view.ChannelId)) as string ?? "";
                    dao.Insert("DELETE FROM CHAMBER_CHANNEL WHERE chamberId = @chamberId AND ChannelId = @channelId", new SqlParameterEx("@chamberId", chamberId), new SqlParameterEx("@channelId", view.ChannelId));
                    // Id is filled with the chamber id, so every channel of one chamber shares
                    // that Id. GetRecommendedChamberListHandle reads the same column as the
                    // chamber id.
                    dao.Insert("INSERT INTO CHAMBER_CHANNEL (Id, chamberId, ChannelId, Name, ChannelName, Icon, Count, password) VALUES (@chamberId, @chamberId, @channelId, @name, @channelName, @icon, @count, @password)",
                        new SqlParameterEx("@chamberId", chamberId), new SqlParameterEx("@channelId", view.ChannelId), new SqlParameterEx("@name", cv.Name ?? ""), new SqlParameterEx("@channelName", view.ChannelName ?? ""),
                        new SqlParameterEx("@icon", cv.Icon ?? ""), new SqlParameterEx("@count", channel.OnlineNumber), new SqlParameterEx("@password", channel.Password));
                    ChamberChannelManager.GetInstance().SetChamberPasswordStruct(channel);
                    channels.Add(channel);
                }
            }
            // Sorting happens after the rows are written. The table follows the reply's order, and
            // the open chamber gets the comparer's order.
            channels.Sort(ChamberChannelComparer.Instance);
            AppCore.SyncInvoke(new ThreadStart(() =>
            {
                new ChamberManager().SetChamberChannelList(chamberId, channels);
                if (cd != null)
                    cd.PrivateEventHandler.UpdateChamberWindowItemSource();
            }), false);
        }

        #region 聊天室创建

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateChamber(Chamber chamber)
        {
            // The Chamber object goes as a single message. The reply is the new chamber's
            // ChamberView.
            m.Writer.WriteMessage(chamber);
            SetMessage(MessageCode.CreateChamber);
        }

        /// <summary>
        /// The new ChamberView is stored as JSON under its id in the CHAMBER table through
        /// DataAccessServerDB and then raised. Any failure, including a database error after
        /// decoding, shows the create-failed notice instead of the success notice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void CreateChamberHandle(BinaryReader reader)
        {
            try
            {
                var cv = reader.ReadMessage<ChamberView>();
                finishflag = true;
                var json = cv.ToJson();

                using (var dao = new DataAccessServerDB())
                {
                    dao.InsertOrUpdate("CHAMBER", cv.ID, new SqlParameterEx("@json", json));

                }

                RaiseSuccessOperation(SuccessOperationType.CreateChamber, cv);

                RaiseSystemMessage(Constants.PROMOTE_CREATE_CHAMBER);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                RaiseSystemMessage(Constants.PROMOTE_CREATE_CHAMBER_FAILED);
                return;
            }
        }

        #endregion

        /// <summary>
        /// 联系人聊天
        /// </summary>
        /// <param name="userId">本地登户的Id</param>
        /// <param name="cmc">聊天内容</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendContactMessage(int userId, DateTime sendTime, ChatMessageContent cmc, List<string> pictures)
        {
            // The shorter overload always encrypts.
            SendContactMessage(userId, sendTime, cmc, pictures, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendContactMessage(int userId, DateTime sendTime, ChatMessageContent cmc, List<string> pictures, bool isEncrypted)
        {
            // Layout: target user id, send time, then nickname and content as UTF-8, DES-CBC
            // encrypted with the shared key when isEncrypted is true. The pictures come last.
            m.Writer.Write(userId);
            m.Writer.WriteDateTime(sendTime);
            m.Writer.WriteUTF8(isEncrypted ? RealExperienceSecurityService.EncryptionDesCbc(Manager.m.configuration.SharedKey, 0, cmc.Name) : cmc.Name);
            m.Writer.WriteUTF8(isEncrypted ? RealExperienceSecurityService.EncryptionDesCbc(Manager.m.configuration.SharedKey, 0, cmc.Content) : cmc.Content);
            // Each picture goes as its file name, an Int32 length and the bytes, the per-picture
            // layout SaveMessagePictures reads. Every file is read fully into memory here, and a
            // missing file throws out of this method.
            m.Writer.WriteCollection(pictures, picture =>
            {
                var bytes = File.ReadAllBytes(picture);
                m.Writer.WriteUTF8(Path.GetFileName(picture));
                m.Writer.Write(bytes.Length);
                m.Writer.Write(bytes);
            });
            SetMessage(MessageCode.SendContactMessage);
        }

        /// <summary>
        /// The reply starts with the receiver's status. Offline means no echo follows, and a
        /// no-reply notice is raised on a task. Any other status is followed by the echoed message:
        /// time, receiver id, encrypted name and content, and pictures. It is decrypted, stored in
        /// this account's CHAT table and raised as a ContactChat from this account.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SendContactMessageHandle(BinaryReader reader)
        {
            try
            {
                var contactStatus = reader.ReadMessage<ContactStatusMessage>();
                int time_out = 0;
                // Any status other than Offline is treated as online here.
                if (contactStatus.State == ContactStatusEnum.Offline)
                    time_out = 1; //对方不在线
                LogFile.WriteLine("time_out" + time_out);
                if (time_out == 0)
                {
                    using (var dao = new DataAccessEmbeddedDB())
                    {
                        var chatTime = reader.ReadDateTime();
                        var speaker = Manager.m.LoginAccount.Id;
                        var receiver = reader.ReadInt32();
                        var encrypted = new ChatMessageContent();
                        encrypted.Name = reader.ReadUTF8();
                        encrypted.Content = reader.ReadUTF8();
                        var content = RealExperienceSecurityService.DecryptionDesCbc(Manager.m.configuration.SharedKey, 0, encrypted.Content);
                        // The decrypted nickname goes to the database. The raised ContactChat uses
                        // LoginAccount.NickName instead.
                        var nickname = RealExperienceSecurityService.DecryptionDesCbc(Manager.m.configuration.SharedKey, 0, encrypted.Name);
                        var pictures = new List<string>();
                        SaveMessagePictures(reader, pictures);

                        // The speaker column gets the receiver's id. Incoming messages in
                        // GetOfflineMessageHandle store the sender's id there, so the partner id
                        // fills that column in both directions.
                        var number = dao.GetMax(
                            "speaker", receiver, "CHAT" + Manager.m.LoginAccount.Id, new SqlParameterEx("@createTime", chatTime));
                        dao.Insert("INSERT INTO CHAT" + Manager.m.LoginAccount.Id + " (speaker,createTime,content,nickname,number) VALUES (@speaker,@createTime,@content,@nickname,@number)",
                            new SqlParameterEx("@speaker", receiver),
                            new SqlParameterEx("@createTime", chatTime),
                            new SqlParameterEx("@content", content),
                            new SqlParameterEx("@nickname", nickname),
                            new SqlParameterEx("@number", number + 1)
                            );

                        Task.Run(() => RaiseSuccessOperation(SuccessOperationType.GetContactMessage, new List<ContactChat>()
                            {
                                new ContactChat()
                                {
                                    ChatTime = chatTime,
                                    SenderId = speaker,
                                    ReceiverId = receiver,
                                    Content = content,
                                    Sender_NickName = Manager.m.LoginAccount.NickName,// 由于设计的问题，直接取系统对象中的NickName
                                    IsNew = true,
                                    Pictures = pictures,
                                }
                            }));
                        return;
                    }
                }
                else
                {
                    Task.Run(() =>
                    {
                        var cgmo = new ContactGetMessageObject();
                        cgmo.PromoteMessage = Constants.PROMOTE_NOREPLY;
                        RaiseSuccessOperation(SuccessOperationType.SendMessageTimeOut, cgmo);
                    });
                    return;
                }

            }
            catch (Exception e)
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;

            }
        }

        #region 数字资产

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetChamberUserPortrait(int id)
        {
            m.Writer.Write(id);
            SetMessage(MessageCode.GetChamberUserPortrait);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetPortrait(int id)
        {
            // The reply goes to GetPortraitHandle, which writes the portrait file and points the
            // contact at it.
            m.Writer.Write(id);
            SetMessage(MessageCode.GetPortrait);
        }

        /// <summary>
        /// The path comes from FileProperty for the ContactGroup push type; id 42 gives a file
        /// named '42.png'. The folder is created before the length-prefixed bytes are read. A
        /// contact in ContactList gets Portrait set to the path only when bytes arrived.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetPortraitHandle(BinaryReader reader)
        {
            try
            {
                // 头像存为 AppPath.Portrait 下的 {id}.png（联系人行、任务栏图标从那里读）
                var id = reader.ReadInt32();
                var path = FileProperty.Instance.GetActualPath(FileProperty.FilePushType.ContactGroup, id + ".png");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var portrait = reader.ReadBytes(reader.ReadInt32());
                // 没有头像（0 字节）：不写文件，行留着默认的头像
                if (portrait.Length == 0)
                    return;
                // 显示着的头像（行的 Image）锁着这个文件：内容没有变时不重写（每次列表重建后行都再取一次）
                if (!File.Exists(path) || !File.ReadAllBytes(path).SequenceEqual(portrait))
                    File.WriteAllBytes(path, portrait);
                var contact = GlobalDataSingleton.GetInstance().ContactList.Find(x => x.ID == id);
                if (contact != null)
                    contact.Portrait = path;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        #region 聊天室取肖像句柄

        /// <summary>
        /// Sends this account's current Status as an Int32.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetContactStatus()
        {
            m.Writer.Write((int)Manager.m.LoginAccount.Status);
            SetMessage(MessageCode.SetContactStatus);
        }

        /// <summary>
        /// The reply Int32 is read only while the preference page is showing and a reader is given.
        /// A non-zero value there shows the failure box and skips the raise. On any other page the
        /// result stays unread and success is raised.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetContactStatusHandle(BinaryReader reader)
        {
            try
            {
                finishflag = true;
                if (Manager.m.CurrentPageInformationStub.CurrentPageName == PageResource.PreferenceBodyPage && reader != null)
                {
                    var result = reader.ReadInt32();
                    if (result != 0)
                    {
                        MessageBoxEx.Show(Constants.MESSSAGE_SETSTATUS_FAILED);
                        return;
                    }

                }

                Task.Run(() => RaiseSuccessOperation(SuccessOperationType.SetContactStatus));
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        #endregion

        #region 请求进入双频聊天

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RequestEnterChamber(int chamberId)
        {
            m.Writer.Write(chamberId);
            SetMessage(MessageCode.RequestEnterChamber);
        }

        /// <summary>
        /// Sends a fresh EnterChamber request with channel 0 and no password for the chamber id in
        /// the reply.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void RequestEnterChamberHandle(BinaryReader reader)
        {
            // 服务器同意：进入它给出的聊天室
            EnterChamber(reader.ReadInt32());
        }

        #endregion

        #region 联系人档案

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetChamberProfile(int chamberId)
        {
            m.Writer.Write(chamberId);
            SetMessage(MessageCode.GetChamberProfile);
        }

        /// <summary>
        /// The ChamberView is cached with SetChamberViewListStable and then raised.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetChamberProfileHandle(BinaryReader reader)
        {
            try
            {
                var cv = reader.ReadMessage<ChamberView>();
                Manager.m.BufferedData.SetChamberViewListStable(cv);
                RaiseSuccessOperation(SuccessOperationType.GetChamberProfile, cv);
                return;

            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetChamberUserProfile(int id)
        {
            m.Writer.Write(id);
            SetMessage(MessageCode.GetChamberUserProfile);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetContactProfile(int id)
        {
            m.Writer.Write(id);
            SetMessage(MessageCode.GetContactProfile);
        }

        /// <summary>
        /// Reply: a Contact, then a collection of ChamberViews. Only views with bit 0 of
        /// Configuration clear are kept, so Configuration 3 is dropped and 2 is kept. The contact
        /// and its chamber list go into BufferedData, and open chambers get the updated profile
        /// through ChamberManager.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetContactProfileHandle(BinaryReader reader)
        {
            try
            {
                var contact = reader.ReadMessage<Contact>();
                var chamberViewList = from row in reader.ReadCollection(() => reader.ReadMessage<ChamberView>())
                                      where (row.Configuration & 1) == 0
                                      select row;
                if (Manager.m.BufferedData.Avatars == null)
                    Manager.m.BufferedData.Avatars = new Dictionary<int, long>();
                Manager.m.BufferedData.SetContactChamberDictionary(contact.ID, chamberViewList.ToList());
                Manager.m.BufferedData.SetContact(contact);
                // For this account's own id, LoginAccount's mood and nickname follow the profile's
                // signature and name.
                if (contact.ID == Manager.m.LoginAccount.Id)
                {
                    Manager.m.LoginAccount.Mood = contact.Signature;
                    Manager.m.LoginAccount.NickName = contact.Name;
                }
                RaiseSuccessOperation(SuccessOperationType.GetContactProfile, contact);
                // 聊天室中这个用户的名字、签名、性别随之更新
                new ChamberManager().UpdateUserProfile(contact);
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }
        #endregion

        #region 设置个人档案

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetPersonalProfile(byte[] portraitBytes)
        {
            // Sends the portrait as an Int32 length followed by the bytes. The reply returns a
            // portrait in the same form, which becomes LoginAccount.Portrait.
            m.Writer.Write(portraitBytes.Length);
            m.Writer.Write(portraitBytes);
            SetMessage(MessageCode.SetPersonalProfile);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetPersonalProfileHandle(BinaryReader reader)
        {
            finishflag = true;
            try
            {
                Manager.m.LoginAccount.Portrait = reader.ReadBytes(reader.ReadInt32());
                Manager.m.configuration.Save();
                Response(Result.VALIDATE_OK);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }


        }

        #endregion

        #region 删除联系人

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteContact(int id)
        {
            m.Writer.Write(id);
            SetMessage(MessageCode.DeleteContact);
        }

        /// <summary>
        /// The removed notice is raised before the id is read, so it appears even if the body is
        /// short. The CONTACT row is deleted in every case. The in-memory list and cache change,
        /// and DeleteContact is raised, only when the id is in ContactList.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DeleteContactHandle(BinaryReader reader)
        {
            try
            {
                RaiseSystemMessage(Constants.REMOVEDSUCCESS);
                var id = reader.ReadInt32();
                using (var dao = new DataAccessEmbeddedDB())
                {
                    dao.Delete("CONTACT", id);
                }

                var contactDeleted = GlobalDataSingleton.GetInstance().ContactList.Find(x => x.ID == id);

                if (contactDeleted != null)
                {
                    GlobalDataSingleton.GetInstance().ContactList.Remove(contactDeleted);
                    Manager.m.BufferedData.SetContactListStable(GlobalDataSingleton.GetInstance().ContactList);
                    RaiseSuccessOperation(SuccessOperationType.DeleteContact);
                    return;
                }
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }
        #endregion

        #region 好友列表

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetContactStatus(int id)
        {
            m.Writer.Write(id);
            SetMessage(MessageCode.GetContactStatus);
        }

        /// <summary>
        /// A leading Int32 of 0 means a status follows. That status goes to CurrentContact, not to
        /// a contact found by id, so CurrentContact must be the contact the request was for. Any
        /// other leading value ends the handler with no change.
        /// </summary>
        void GetContactStatusHandle(BinaryReader reader)
        {
            try
            {
                if (reader.ReadInt32() == 0)
                {
                    GlobalDataSingleton.GetInstance().CurrentContact.ContactState = (ContactStatusEnum)reader.ReadInt32();
                    Manager.m.BufferedData.SetContactListStable(GlobalDataSingleton.GetInstance().ContactList);
                    RaiseSuccessOperation(SuccessOperationType.GetContactStatus);
                }
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;

            }
        }
        #endregion

        #region 聊天室中的双频聊天
        #endregion

        #region 联系人管理

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetContactList()
        {
            SetMessage(MessageCode.GetContactList);
        }

        /// <summary>
        /// Per contact: id, name, display name, sex, group, comment, status, stranger flag and an
        /// Int64 dialog value, all read in that order and upserted into CONTACT.
        /// Response(VALIDATE_OK) is sent first. GetContactList is raised whether the reply had
        /// contacts or not.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetContactListHandle(BinaryReader reader)
        {
            try
            {
                Response(Result.VALIDATE_OK);

                var contactList = new List<Contact>();
                var avatars = new Dictionary<int, long>();
                foreach (var i in Enumerable.Range(0, reader.ReadInt32()))
                {
                    var contact = new Contact
                        {
                            ID = reader.ReadInt32(),
                            Name = reader.ReadUTF8(),
                            DisplayName = reader.ReadUTF8(),
                            Sex = reader.ReadInt32(),
                            GroupName = reader.ReadUTF8(),
                            Comment = reader.ReadUTF8(),
                            ContactState = (ContactStatusEnum)reader.ReadInt32(),
                            Stranger = reader.ReadBool(),
                            ContactDialogContent = reader.ReadInt64()
                        };
                    contactList.Add(contact);
                    avatars[contact.ID] = contact.ContactDialogContent;
                    
                    //联系人写入数据库
                    using (var dao = new DataAccessEmbeddedDB())
                    {
                        // One database object is opened and disposed for each contact in the
                        // reply.
                        dao.InsertOrUpdate("CONTACT", contact.ID, new SqlParameterEx("@Id", contact.ID),
                        new SqlParameterEx("@NickName", contact.Name),
                        new SqlParameterEx("@DisplayName", contact.DisplayName),
                        new SqlParameterEx("@Gender", contact.Sex),
                        new SqlParameterEx("@ContactGroup", contact.GroupName),
                        new SqlParameterEx("@Comment", contact.Comment),
                        new SqlParameterEx("@ContactState", contact.ContactState),
                        new SqlParameterEx("@Stranger", contact.Stranger),
                        new SqlParameterEx("@ContactDialogContent", contact.ContactDialogContent)
                        );
                    }
                }


                // 如果本次本月联系人为空返回上次缓存的联系人
                // 否则缓存本次发回的联系人
                if (contactList.Count == 0)
                {
                    Manager.m.BufferedData.SetContactList(Manager.m.BufferedData.ContactList ?? new List<Contact>());
                }
                else
                {
                    Manager.m.BufferedData.SetContactList(contactList);
                }

                RaiseSuccessOperation(SuccessOperationType.GetContactList);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        /// <summary>
        /// The answer string is compared with MessageEnum constants. REFUSE, WAIT, HANDLE and ALL
        /// go to the refuse, confirm, allow and request handlers. DUPLICATE shows the already-added
        /// notice, and any other string is ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddContactHandle(BinaryReader reader)
        {
            try
            {
                var answer = reader.ReadUTF8();
                switch (answer)
                {
                    case MessageEnum.REFUSE:
                        AddContactRefuseHandle(reader);
                        break;
                    case MessageEnum.WAIT:
                        AddContactConfirmHandle(reader);
                        break;
                    case MessageEnum.HANDLE:
                        AddContactAllowHandle(reader);
                        break;
                    case MessageEnum.ALL:
                        AddContactRequestHandle(reader);
                        break;

                    case MessageEnum.DUPLICATE:
                        RaiseSystemMessage(Constants.STATE_ALREADY_ADD_CONTACT);
                        break;
                }
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        /// <summary>
        /// The other side accepted. Its name and id, read in that order, become a contact with the
        /// default display name and group, unknown gender and Published state. It is added to
        /// ContactList and the stable cache before the notices are raised on a task.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddContactAllowHandle(BinaryReader reader)
        {
            try
            {
                var answerName = reader.ReadUTF8();
                var answerId = reader.ReadInt32();
                var target = new Contact
                {
                    ID = answerId,
                    Name = answerName,
                    DisplayName = Constants.DEFAULT_CONTACT_DISPLAYNAME,
                    Sex = (int)Gender.UNKNOWN,
                    Portrait = null,
                    GroupName = Constants.DEFAULT_CONTACT_GROUP,
                    Comment = "",
                    ContactDialogContent = 0,
                    ContactState = ContactStatusEnum.Published,
                    Stranger = false
                };
                GlobalDataSingleton.GetInstance().ContactList.Add(target);
                Manager.m.BufferedData.SetContactListStable(GlobalDataSingleton.GetInstance().ContactList);

                Task.Run(() =>
                {
                    RaiseSuccessOperation(SuccessOperationType.AddContact, target);
                    RaiseSystemMessage(Constants.USERPLEASE + target.Name + Constants.AGREED);
                });
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddContactRefuseHandle(BinaryReader reader)
        {
            try
            {
                // 拒绝的回复不带对方号：是最近一次请求的对方（AddContact 记下的）
                var answerId = (int?)Manager.m.BufferedData.RequestReasonAlert.Keys.LastOrDefault();
                // LastOrDefault takes the last key in the dictionary's enumeration order, or 0
                // when none are stored. The name lookup and the Remove both use that same key.
                var answerName = Manager.m.BufferedData.GetRequestReasonAlert(answerId.GetValueOrDefault());
                Manager.m.BufferedData.RequestReasonAlert.Remove(answerId.GetValueOrDefault());

                RaiseSystemMessage(Constants.USERPLEASE + answerName + Constants.REFUSED);
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        /// <summary>
        /// Raises AddContactRequst with the given object. AddContactRequestHandle calls it directly
        /// on the receive thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddContactConfirmHandleCallback(object state)
        {
            RaiseSuccessOperation(SuccessOperationType.AddContactRequst, state);
        }

        /// <summary>
        /// A reply Int32 of 0 shows the two request-sent notices joined by CR LF. Any other value
        /// shows the error notice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddContactConfirmHandle(BinaryReader reader)
        {
            try
            {
                var result = reader.ReadInt32();
                if (result == 0)
                {
                    RaiseSystemMessage(Constants.REQUEST_CONTACT_SUBMIT_REQUEST_HAS_SENT + "\r\n" + Constants.REQUEST_CONTACT_WAITFOR_PROPOSAL);
                }
                else
                {
                    RaiseSystemMessage(Constants.REQUEST_CONTACT_SOMETHING_ERROR);
                }

                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        /// <summary>
        /// Someone asks to add this account. The requester's id and name are read, and a pending
        /// row is written to ADD_CONTACT_REQUEST with the current time as both apply and handle
        /// time. The prompt is raised on a task, while AddContactRequst is raised on this thread
        /// with an AddContactData for the requester.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddContactRequestHandle(BinaryReader reader)
        {
            try
            {
                finishflag = true;
                var applyingId = reader.ReadInt32();
                string applyingName = reader.ReadUTF8();
                var protmoteMessage = Constants.REQUEST_CONTACT_EARLIER + applyingName + Constants.REQUEST_CONTACT_ADD + "\r\n";

                // An id of 0 is logged and dropped before anything is stored or raised. finishflag
                // has already been set by then.
                if (applyingId == 0)
                {
                    Log("GetData: Failed!");
                    EnterCostTimeLoggerWithSpikeDebug();
                    return;
                }

                using (var dao = new DataAccessEmbeddedDB())
                {
                    dao.Insert("INSERT OR REPLACE INTO ADD_CONTACT_REQUEST (RequesterId, RequesterName, ActionName, Status, ApplyTime, HandleTime) VALUES (@RequesterId, @RequesterName, @ActionName, @Status, @ApplyTime, @HandleTime)"
                        , new SqlParameterEx("@RequesterId", applyingId)
                        , new SqlParameterEx("@RequesterName", applyingName)
                        , new SqlParameterEx("@ActionName", ActionsEnum.Request)
                        , new SqlParameterEx("@Status", (int)RequestEnum.Pending)
                        , new SqlParameterEx("@ApplyTime", DateTime.Now)
                        , new SqlParameterEx("@HandleTime", DateTime.Now)
                        );
                }

                Task.Run(() => RaiseSystemMessage(protmoteMessage));
                AddContactConfirmHandleCallback(new AddContactData { AskerId = applyingId, AskerName = applyingName });
                return;
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        /// <summary>
        /// For a Request, the target's id and name are kept in RequestReasonAlert, so
        /// AddContactRefuseHandle can name the target when a refusal arrives without an id. The
        /// state goes as an Int32 ahead of the data message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddContact(AddContactState state, AddContactData data)
        {
            if (state == AddContactState.Request)
                Manager.m.BufferedData.RequestReasonAlert[data.AnswerId] = data.AnswerName;
            m.Writer.Write((int)state);
            m.Writer.WriteMessage(data);
            SetMessage(MessageCode.AddContact);
        }

        #endregion

        #region 找联系人、聊天室

        /// <summary>
        /// The reply holds two lists. Chambers come first: id, UTF-8 name and ASCII icon. Users
        /// follow: id, name, sex and a byte where 0 means Deleted and anything else Published. The
        /// searcher's own account and anyone already in ContactList are left out, and the rest
        /// become stranger contacts in the default group.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ContactSearchHandle(BinaryReader reader)
        {
            try
            {
                var csr = new ContactSearchResult();

                var chamberRows = new List<RecommendedChamberView>();
                foreach (var i in Enumerable.Range(0, reader.ReadInt32()))
                {
                    chamberRows.Add(new RecommendedChamberView
                    {
                        Id = reader.ReadInt32(),
                        Name = reader.ReadUTF8(),
                        Icon = reader.ReadASCII()
                    });
                }

                csr.ChamberSearchResult = chamberRows;

                var contactList = new List<Contact>();
                foreach (var i in Enumerable.Range(0, reader.ReadInt32()))
                {
                    var contact = new Contact();
                    contact.ID = reader.ReadInt32();
                    contact.Name = reader.ReadUTF8();
                    contact.DisplayName = Constants.DEFAULT_CONTACT_DISPLAYNAME;
                    contact.Sex = reader.ReadInt32();
                    // The status byte is read before the own-account check, so skipping that entry
                    // still leaves the reader at the next user.
                    ContactStatusEnum commended = reader.ReadByte() == 0 ? ContactStatusEnum.Deleted : ContactStatusEnum.Published;

                    if (contact.ID == Manager.m.LoginAccount.Id)
                    {
                        continue;
                    }

                    contact.GroupName = Constants.DEFAULT_CONTACT_GROUP;
                    contact.ContactState = commended;
                    contact.Stranger = true;

                    // 判断该用户是否已在当前用户的好友列表中
                    bool isContactExist = false;

                    // isContactExist ends true when any contact in ContactList has the same id,
                    // and the user is then left out.
                    if (GlobalDataSingleton.GetInstance().ContactList != null)
                    {
                        for (int i2 = 0; i2 < GlobalDataSingleton.GetInstance().ContactList.LongCount(); i2++)
                        {
                            if (GlobalDataSingleton.GetInstance().ContactList.ToArray()[i2].ID == contact.ID)
                            {
                                isContactExist = true;
                                break;
                            }
                            else
                            {
                                isContactExist = false;
                            }
                        }
                    }

                    if (isContactExist == false)
                    {
                        contactList.Add(contact);
                    }
                }


                csr.ContactList = contactList;

                RaiseSuccessOperation(SuccessOperationType.ContactSearch, csr);

                return;

            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ContactSearch(ContactSearchRequest data)
        {
            m.Writer.WriteMessage(data);
            SetMessage(MessageCode.ContactSearch);
        }

        #endregion

        #region 注册

        /// <summary>
        /// An answer equal to ActionResultEnum.OK written as unsigned decimal text means success,
        /// and an Int32 follows that is raised with Signup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SignupHandle(BinaryReader reader)
        {
            try
            {
                var answer = reader.ReadUTF8();
                if (answer == ((uint)ActionResultEnum.OK).ToString())
                {
                    RaiseSystemMessage(Constants.OPERATION_COMPLETE + Constants.MESSAGE_REGISTER_SUCCESSFULLY);
                    finishflag = true;
                    RaiseSuccessOperation(SuccessOperationType.Signup, reader.ReadInt32());
                }
                else
                {
                    // On failure the answer is parsed as UInt32 and added to ACTION_RESULT_OK__MAP
                    // for the notice, then passed to SetProxy by reference. A false result raises
                    // ConnectFail with the answer as SetProxy left it.
                    RaiseSystemMessage((uint)ActionResultEnum.ACTION_RESULT_OK__MAP + answer.ToUInt32());
                    bool ret = Manager.local_connection_setting.SetProxy(ref answer);  //如果非内网可用的句柄则返回错误
                    if (!ret)
                        RaiseSuccessOperation(SuccessOperationType.ConnectFail, answer);
                }
                return;
            }
            catch (Exception e)
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        /// <summary>
        /// SecurityPassword uses DES-CBC under CacheKeyDes, the same form ChangePassword sends.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Signup(RegigsterData data)
        {
            // 密码以登录时的形式带上（Password 不随消息发送）
            data.SecurityPassword = RealExperienceSecurityService.EncryptionDesCbc(RealExperienceSecurityService.CacheKeyDes, 0, data.Password);
            m.Writer.WriteMessage(data);
            SetMessage(MessageCode.Signup);
        }

        #endregion

        #region 登录

        /// <summary>
        /// Reply: a result byte, then an Int32 length and that many content bytes, read whatever
        /// the result. Result 0 hands the content and the rest of the body to SigninSuccessHandle.
        /// Any other value raises SigninFailed with the byte and the content.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SigninHandle(BinaryReader reader)
        {
            try
            {
                var result = reader.ReadByte();
                LogFile.WriteLine("SigninHandle:" + result);
                var content = reader.ReadBytes(reader.ReadInt32());
                if (result == 0)
                {
                    LogFile.WriteLine("先执行了?");
                    SigninSuccessHandle(reader, content);
                }
                else
                    RaiseSuccessOperation(SuccessOperationType.SigninFailed, result, content);
                return;
            }
            catch (Exception ex)
            {
                EnterCostTimeLoggerWithSpikeDebug();
                // Any exception while reading or handling the sign-in reply sets temp to false.
                temp = false;
                return;
            }
        }

        /// <summary>
        /// Load runs after userofconfiguration has been set to this account's id. AppData's
        /// StartWithSystem is forced to true, and both AppData and the configuration are saved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void LoadPersonalSettings()
        {
            Manager.m.userofconfiguration = Manager.m.LoginAccount.Id;
            Manager.m.configuration.Load();

            var appSetting = GlobalDataSingleton.GetInstance().AppData;
            appSetting.StartWithSystem = true;
            appSetting.Save();
            Manager.m.configuration.Save();
        }

        /// <summary>
        /// Finishes a successful login. The password comes from decrypting content with CacheKeyDes
        /// and is stored on the account and locally. The rest of the body holds two InLineTypeEnum
        /// bytes and lines of 'chamber;icon;channel'; '12;a.png;3' gives chamber 12, icon 'a.png'
        /// and channel 3. The account is stored in BufferedData and Signin raised, and finishflag
        /// is set last.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SigninSuccessHandle(BinaryReader reader, byte[] content)
        {
            var result = new SigninResult
            {
                Account = Manager.m.LoginAccount,
                Cryptography = new NetCryptography(Manager.m.LoginAccount.RsaKeyPair),
                MyChamberList = new List<RecommendedChamberView>(),
            };

            // 换了帐户登录（注销、被踢或断线之后）：上一个帐户缓存的联系人、资料、聊天室与好友列表不再用
            if (Manager.m.userofconfiguration != Manager.m.LoginAccount.Id)
            {
                // This reset runs before LoadPersonalSettings, which sets userofconfiguration to
                // the new id. Afterwards the comparison could no longer tell that the account
                // changed.
                Manager.m.BufferedData = new BufferedData();
                GlobalDataSingleton.GetInstance().ContactList = new List<Contact>();
                AppData.ContactList = null;
                // 昵称、头像按帐户读入（没有这个帐户的文件时为空，不把上一个帐户的存进它的文件）
                Manager.m.LoginAccount.NickName = null;
                Manager.m.LoginAccount.Portrait = null;
            }
            LoadPersonalSettings();
            // Avatars is replaced on every login, including when the same account signs in again.
            Manager.m.BufferedData.Avatars = new Dictionary<int, long>();

            using (var dao = new DataAccessEmbeddedDB())
            {
                // The password is decrypted with CacheKeyDes, the key Signin encrypted it with
                // before sending.
                var pwd = RealExperienceSecurityService.DecryptionDesCbc(RealExperienceSecurityService.CacheKeyDes, content);

                result.Account.Password = pwd;
                RealExperienceSecurityService.UpdateLocalPassword(pwd);
                // Two bytes are read as InLineTypeEnum values. The first becomes InLineType.
                // MessageQueuedIsNotEmpty is true when the second is InLine or Ready.
                var inLineTypeList = new List<InLineTypeEnum>().CastFrom(reader.ReadBytes(2));
                var mycrouseRes = reader.ReadLines();
                result.InLineType = inLineTypeList[0];
                result.MessageQueuedIsNotEmpty = inLineTypeList[1] == InLineTypeEnum.InLine || inLineTypeList[1] == InLineTypeEnum.Ready;
                // Each line is split on ';' into chamber id, icon and channel id. A non-numeric
                // first or third part makes int.Parse throw, and SigninHandle's catch then sets
                // temp to false.
                foreach (var i in mycrouseRes)
                {
                    result.MyChamberList.Add(new RecommendedChamberView()
                    {
                        Id = int.Parse(i.Split(';')[0]),
                        Icon = i.Split(';')[1],
                        ChannelId = int.Parse(i.Split(';')[2])
                    });
                }

                // The stored account keeps only id, password and key pair.
                Manager.m.BufferedData.StoreAccount(new LoginAccount()
                {
                    Id = result.Account.Id,
                    Password = result.Account.Password,
                    RsaKeyPair = result.Account.RsaKeyPair,
                });
            }

            RaiseSuccessOperation(SuccessOperationType.Signin, result);
            finishflag = true;
        }

        /// <summary>
        /// Progress moves to Logon before any field is written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Signin()
        {
            Progress = NetProgress.Logon;
            m.Writer.WriteUTF8(Manager.m.LoginAccount.LoginName);
            // The password is converted by SecurityPassword.Convert and then DES-CBC encrypted
            // with CacheKeyDes. Status and the client version string follow it.
            m.Writer.WriteUTF8(RealExperienceSecurityService.EncryptionDesCbc(RealExperienceSecurityService.CacheKeyDes, 0, SecurityPassword.Convert(Manager.m.LoginAccount.Password)));
            m.Writer.Write((int)Manager.m.LoginAccount.Status);
            m.Writer.WriteUTF8(Constants.CURRENT_VERSION);
            SetMessage(MessageCode.Signin);
        }

        /// <summary>
        /// Sends the code with no fields. GetSystemTimeHandle acknowledges and raises the DateTime
        /// in the reply.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetSystemTime()
        {
            try
            {
                SetMessage(MessageCode.GetSystemTime);
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
                return;
            }
        }

        /// <summary>
        /// Sends only the peer's user id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PeerConnected(int userId)
        {
            m.Writer.Write(userId);
            SetMessage(MessageCode.PeerConnected);
        }

        #endregion

        /// <summary>
        /// Picks how to show a system message from the AlertCode2 bits, checked in the order
        /// dialog, notify, message. Only the first kind that matches is used. With none of those
        /// bits set, only the log line is written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ProcessSystemMessage(SystemMessage message)
        {
            // meaning stays SET_OFFLINE unless AlertCode1 equals REAL_NAME_CERTIFICATION.
            OfflineNoticeMap meaning = OfflineNoticeMap.SET_OFFLINE;

            LogFile.WriteLine("message: " + message.AlertCode1 + "----" + message.AlertCode2 + "----" + message.AlertCode3 + "----" + message.AlertCode4);

            switch (message.AlertCode1)
            {
                case (uint)OfflineNoticeMap.REAL_NAME_CERTIFICATION:
                    meaning = OfflineNoticeMap.REAL_NAME_CERTIFICATION;
                    break;
                default:
                    break;
            }
            // 反馈信息分类：根据反馈级别（决定是Dialog/Notification展现形式）/反馈内容（决定输出的信息内容）

            // 如果是对话框
            if ((message.AlertCode2 & (uint)OfflineNoticeMap.TIP_DIALOG) == (uint)OfflineNoticeMap.TIP_DIALOG)
            {
                // A dialog wins over the other kinds. AlertCode2 with both the TIP_DIALOG and
                // TIP_NOTIFY bits shows only the box.
                MessageBoxEx.Show(meaning.ToString());
                return;
            }

            // 如果是通知栏提示
            if ((message.AlertCode2 & (uint)OfflineNoticeMap.TIP_NOTIFY) == (uint)OfflineNoticeMap.TIP_NOTIFY)
            {
                // The notify and message kinds both raise AlertCode1 plus 0x1000, so AlertCode1 =
                // 5 raises 0x1005. The notify kind also adds a tip entry for this account.
                RaiseSystemMessage(0x1000 + message.AlertCode1);

                GlobalDataSingleton.GetInstance().OtherData.NewMessageArrival(
                    new TipMessageView()
                    {
                        Variation = message.AlertCode1,
                        Title = meaning.ToString(),
                        Summary = 0x1000 + message.AlertCode1,
                        Icon = GlobalDataSingleton.GetInstance().CurrentContact?.Portrait,
                        ContentType = Torridex.Service.Data.MessageType.CONTACT,
                        ContentDisplayName = Manager.m.LoginAccount.Id.ToString(),
                        MessageTime = DateTime.Now,
                        NewMessageNumber = 1
                    });
                return;
            }
            if ((message.AlertCode2 & (uint)OfflineNoticeMap.TIP_MESSAGE) == (uint)OfflineNoticeMap.TIP_MESSAGE)
            {
                RaiseSystemMessage(0x1000 + message.AlertCode1);
                return;
            }
        }

        #region Test

        /// <summary>
        /// 剩余Test网络流量操作的占位符（剩余流量）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void TestDataSend()
        {
            _socket1 = OpenSocket();
            _writer1 = new BinaryWriter(new NetworkStream(_socket1, true));
            Task.Run((Action)(() =>
            {
                Random r = new Random(Environment.TickCount);
                // sleepTime is fixed once per call: 500 plus Next(300), so 500 to 799 ms.
                int sleepTime = 500 + r.Next(300);

                for (int i = 0; ; i++)
                {
                    List<Thread> threadList1 = new List<Thread>();
                    List<Thread> threadList2 = new List<Thread>();
                    for (int j = 0; j < 4; j++)
                    {
                        var t1 = new Thread(() => { testsocket(r, sleepTime); });
                        var t2 = new Thread(() => { testsocket1(r, sleepTime); });
                        threadList1.Add(t1);
                        threadList2.Add(t2);
                        t1.Start();
                        t2.Start();
                    }
                    foreach (var t in threadList1)
                    {
                        t.Join();
                    }
                    foreach (var t in threadList2)
                    {
                        t.Join();
                    }
                    Thread.Sleep(1000);
                    GC.Collect();
                    Log("完成第" + i + "轮");
                }

            }));
        }

        /// <summary>
        /// Runs an endless loop on a task. It waits in one-second steps until socketState is
        /// Connected, then sends a SimpleMessage through SetMessage1 followed by an empty raw write
        /// from SendMessage1(null).
        /// </summary>
        void testsocket(Random r, int sleepTime)
        {
            Task.Run((Action)(() =>
            {
                object balancerKey = new object();
                lock (balancerKey)
                {
                    for (int i = 0; ; i++)
                    {
                        while (this.socketState != SocketState.Connected)
                            Thread.Sleep(1000);

                        this.SetMessage1(new SimpleMessage()
                        {
                            Version = Constants.CURRENT_VERSION,
                            Source = Manager.m.LoginAccount.Id,
                            TargetList = new List<int>() { 112268 },
                            Word = 11
                        });
                        this.SendMessage1(null);
                    }
                }
            }));
        }

        /// <summary>
        /// Same loop as testsocket with a sleepTime pause before each message. After each message
        /// the bytes from ReadFile("1") are written raw; they are read once, before the loop.
        /// </summary>
        void testsocket1(Random r, int sleepTime)
        {
            Task.Run((Action)(() =>
            {
                var data = ReadFile("1");
                for (int i = 0; ; i++)
                {
                    while (this.socketState != SocketState.Connected)
                        Thread.Sleep(1000);
                    Thread.Sleep(sleepTime);
                    this.SetMessage1(new SimpleMessage()
                    {
                        Version = Constants.CURRENT_VERSION,
                        Source = Manager.m.LoginAccount.Id,
                        TargetList = new List<int>() { 112268 },
                        Word = 11
                    });
                    this.SendMessage1(data);
                }
            }));
        }

        /// <summary>
        /// Frames like SetMessage but writes to _writer1. m.Reset runs only after a successful
        /// write, not in a finally.
        /// </summary>
        public void SetMessage1(Torridex.Service.Data.Message message)
        {
            byte[] data = message.Encode();

            try
            {

                data = RealExperienceSecurityService.EncryptionDesCbc(Manager.m.configuration.SharedKey, 0, data.Concat(this.m.ms.ToArray()).ToArray());
                int len = data.Length;
                // The lock keeps the length and the ciphertext of one frame together when several
                // test threads write at once.
                lock (this._writer1)
                {
                    this._writer1.Write(IPAddress.HostToNetworkOrder(len));
                    this._writer1.Write(data);
                    this._writer1.Flush();
                }
                this.m.Reset();
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
        }

        public void SendMessage1(byte[] data)
        {
            if (this._netIsClosed) return;

            // A null argument writes an empty array.
            byte[] messages = data ?? new byte[0];
            this._writer1.Write(messages);
            this._writer1.Flush();
        }

        /// <summary>
        /// Frames an outgoing request. The encoded message with the pending m.ms bytes appended is
        /// encrypted as one block with the shared key. A big-endian Int32 length and the ciphertext
        /// are then written and flushed under a lock on _writer, so frames from different threads
        /// never interleave. PollHandle and ResolveReceivedLength undo this framing on receive.
        /// Example: 40 bytes of ciphertext go out as 00 00 00 28 followed by the 40 bytes.
        /// </summary>
        public void SetMessage(Torridex.Service.Data.Message message)
        {
            byte[] data = message.Encode();

            try
            {
                // The shared key is read at send time, so requests after KeyAgreementHandle sets a
                // new key use the new key.
                data = RealExperienceSecurityService.EncryptionDesCbc(Manager.m.configuration.SharedKey, 0, data.Concat(this.m.ms.ToArray()).ToArray());
                int len = data.Length;
                lock (this._writer)
                {
                    this._writer.Write(IPAddress.HostToNetworkOrder(len));
                    this._writer.Write(data);
                    this._writer.Flush();
                }
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();
            }
            finally
            {
                // 发不出去的请求的字段也清掉，不混进下一个请求
                this.m.Reset();
            }
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public byte[] GetMessage()
        {
            return null;
        }

        /// <summary>
        /// 发送多播消息（函数直接对自行编码到流中的数据发送，外部不需要发送数据）
        /// </summary>
        public void SendMessage()
        {
            // Writes the pending m.ms bytes unframed and unencrypted and then resets. Unlike the
            // byte[] overload, it does not check _netIsClosed.
            var messages = this.m.ms.ToArray();
            this._writer.Write(messages);
            this._writer.Flush();
            this.m.Reset();
        }

        /// <summary>
        /// 发送多播消息，消息的数据由data指定
        /// </summary>
        /// <param name="data">发送数据</param>
        public void SendMessage(byte[] data)
        {
            // After Close, raw writes are skipped without any error.
            if (this._netIsClosed) return;

            this._writer.Write(data);
            this._writer.Flush();
        }

        /// <summary>
        /// 发送单点消息（函数直接对自行编码到流中的数据发送，外部不需要发送数据）
        /// </summary>
        public void SendMessage(int userId, byte[] data)
        {
            ForwardMessage(userId, data);
        }

        public void SendMessage(int userId)
        {
            ForwardMessage(userId);
        }

        /// <summary>
        /// 单点数据转发（函数直接对自行编码到流中的数据发送，外部不需要发送数据）
        /// </summary>
        public void ForwardMessage(int userId)
        {
            // The pending bytes are taken and m.Reset is called before the wrapper fields are
            // written.
            var data = this.m.ms.ToArray();
            this.m.Reset();
            ForwardMessage(userId, data);
        }

        /// <summary>
        /// Wrapper layout: target user id, Int32 length, then the bytes, sent under
        /// MessageCode.Forward.
        /// </summary>
        private void ForwardMessage(int userId, byte[] data)
        {
            m.Writer.Write(userId);
            m.Writer.Write(data.Length);
            m.Writer.Write(data);
            SetMessage(MessageCode.Forward);
        }

        /// <summary>
        /// Body: a KeyAgreementMessage with State EncryptedSharedKey, immediately followed by a
        /// BinaryDataMessage. KeyAgreementHandle reads them back in that order. The bytes passed in
        /// are the encrypted shared key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void KeyAgreementSendPrivateKey(int userId, byte[] encryptedPrivateKey)
        {
            m.Writer.WriteMessage(new KeyAgreementMessage { UserId = userId, State = KeyAgreementStateEnum.EncryptedSharedKey });
            m.Writer.WriteMessage(new BinaryDataMessage { Data = encryptedPrivateKey });
            SetMessage(MessageCode.KeyAgreement);
        }

        /// <summary>
        /// The RsaKeyPair carries only the public key. A receiver runs KeyAgreementHandle's first
        /// branch, because State has PublicKey set and EncryptedSharedKey clear.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void KeyAgreementSendPublicKey(int userId, string publicKey)
        {
            m.Writer.WriteMessage(new KeyAgreementMessage { UserId = userId, State = KeyAgreementStateEnum.PublicKey, Key = new RsaKeyPair { PublicKey = publicKey } });
            SetMessage(MessageCode.KeyAgreement);
        }

        #endregion

        #region 文件传输

        /// <summary>
        /// 进行中的文件传输（以传输号为键）：发出的由 FileTransferViewer.SendFile 放入，收到的由对方的请求放入。
        /// </summary>
        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<Guid, FileTransferInfo> FileTransfers = new System.Collections.Concurrent.ConcurrentDictionary<Guid, FileTransferInfo>();

        /// <summary>
        /// Peeks at the operation byte after the Int32 user id and rewinds to where the body
        /// started, so each operation handler reads the full header itself. An operation with no
        /// case is ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void FileTransferHandle(BinaryReader reader)
        {
            try
            {
                // 对方号、操作、传输号，之后是该操作的字段（与发出时相同）；各操作的处理从头读起
                var position = reader.BaseStream.Position;
                // Only skips the user id so the operation byte can be read. Its value is read
                // again after the rewind.
                reader.ReadInt32();
                var operate = (FileTransferNetOperate)reader.ReadByte();
                reader.BaseStream.Position = position;
                switch (operate)
                {
                    case FileTransferNetOperate.Request:
                        FileTransferRequestHandle(reader);
                        break;
                    case FileTransferNetOperate.Cancel:
                        FileTransferCancelHandle(reader);
                        break;
                    case FileTransferNetOperate.Refuse:
                        FileTransferRefuseHandle(reader);
                        break;
                    case FileTransferNetOperate.Send:
                        FileTransferSendHandle(reader);
                        break;
                    case FileTransferNetOperate.Receive:
                        FileTransferReceiveHandle(reader);
                        break;
                }
            }
            catch
            {
                EnterCostTimeLoggerWithSpikeDebug();

            }
        }

        /// <summary>
        /// 读出对方号、操作与传输号，返回与该对方的这个传输（没有时为 null）。
        /// </summary>
        static FileTransferInfo ReadFileTransfer(BinaryReader reader)
        {
            // A known transfer id whose UserId differs from the sender also yields null. Handlers
            // therefore ignore messages about a transfer that belongs to another user.
            var userId = reader.ReadInt32();
            reader.ReadByte();
            FileTransferInfo info;
            // The id is the 16 raw bytes from Guid.ToByteArray, the form every sender below
            // writes.
            FileTransfers.TryGetValue(new Guid(reader.ReadBytes(16)), out info);
            return info != null && info.UserId == userId ? info : null;
        }

        /// <summary>
        /// Blocks for an unknown transfer, or arriving while the state is not Receiving, are read
        /// and dropped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void FileTransferSendHandle(BinaryReader reader)
        {
            // 对方发来的一块数据；空块表示发完（收完后回复已接收）
            var info = ReadFileTransfer(reader);
            var data = reader.ReadBytes(reader.ReadInt32());
            if (info == null || info.State != FileTransferState.Receiving)
                return;
            if (data.Length > 0)
                info.ReceiveData(data);
            else
                info.StopReceive();
        }

        /// <summary>
        /// Only a transfer in RequestSend moves on. The task calls SendData repeatedly while State
        /// stays Sending. If StartSend leaves any other state, the loop ends at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void FileTransferReceiveHandle(BinaryReader reader)
        {
            // 对方接收了请求：逐块发出文件（对方收完后的回复不再处理）
            var info = ReadFileTransfer(reader);
            if (info == null || info.State != FileTransferState.RequestSend)
                return;
            info.StartSend();
            Task.Run(() =>
            {
                while (info.State == FileTransferState.Sending)
                    info.SendData();
            });
        }

        /// <summary>
        /// Only the state changes. No stream is closed, and nothing is sent back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void FileTransferRefuseHandle(BinaryReader reader)
        {
            var info = ReadFileTransfer(reader);
            if (info != null)
                info.State = FileTransferState.RefuseSent;
        }

        /// <summary>
        /// Works on uploads and downloads alike. Direction decides which canceled state is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void FileTransferCancelHandle(BinaryReader reader)
        {
            // 对方取消：关闭文件，不再回复
            var info = ReadFileTransfer(reader);
            if (info == null)
                return;
            if (info.Stream != null)
                info.Stream.Close();
            info.State = info.Direction == TransferDirection.Upload ? FileTransferState.SendCanceled : FileTransferState.ReceiveCanceled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void FileTransferRequestHandle(BinaryReader reader)
        {
            // 对方要发来文件：记下，交给界面（传输列表），由用户接收或拒绝
            var info = new FileTransferInfo { UserId = reader.ReadInt32(), Direction = TransferDirection.Download, State = FileTransferState.RequestReceive };
            // Skips the operation byte after the sender id. The 16-byte id, UTF-8 file name and
            // Int64 size follow in the order FileTransferRequest writes them. A transfer with an
            // id already in FileTransfers is replaced.
            reader.ReadByte();
            info.Id = new Guid(reader.ReadBytes(16));
            info.Filename = reader.ReadUTF8();
            info.FileSize = reader.ReadInt64();
            FileTransfers[info.Id] = info;
            RaiseSuccessOperation(SuccessOperationType.FileTransferRequest, info);
        }

        // 发送文件请求
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FileTransferReceive(int userId, Guid id)
        {
            // Accepts a request. The sender's FileTransferReceiveHandle starts sending blocks once
            // its transfer is in RequestSend.
            m.Writer.Write(userId);
            m.Writer.Write((byte)FileTransferNetOperate.Receive);
            m.Writer.Write(id.ToByteArray());
            SetMessage(MessageCode.FileTransfer);
        }

        // 发送文件数据，仅数据正文，需要先开始
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FileTransferSend(int userId, Guid id, byte[] buffer, int length)
        {
            // Only the first length bytes of buffer go out, after an Int32 length. A length of 0
            // sends the empty block that FileTransferSendHandle treats as the end of the file.
            m.Writer.Write(userId);
            m.Writer.Write((byte)FileTransferNetOperate.Send);
            m.Writer.Write(id.ToByteArray());
            m.Writer.Write(length);
            m.Writer.Write(buffer, 0, length);
            SetMessage(MessageCode.FileTransfer);
        }

        // 发送文件拒绝
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FileTransferRefuse(int userId, Guid id)
        {
            // Carries only the header: user id, operation byte and 16-byte id.
            m.Writer.Write(userId);
            m.Writer.Write((byte)FileTransferNetOperate.Refuse);
            m.Writer.Write(id.ToByteArray());
            SetMessage(MessageCode.FileTransfer);
        }

        // 发送文件取消
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FileTransferCancel(int userId, Guid id)
        {
            // Same header as a refusal. The receiver closes its stream and marks the transfer
            // canceled without replying.
            m.Writer.Write(userId);
            m.Writer.Write((byte)FileTransferNetOperate.Cancel);
            m.Writer.Write(id.ToByteArray());
            SetMessage(MessageCode.FileTransfer);
        }

        // 发送文件传输连接请求
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FileTransferRequest(int userId, Guid id, string filename, long fileSize)
        {
            // Header: user id, operation byte, 16-byte id. The file name and size follow it.
            m.Writer.Write(userId);
            m.Writer.Write((byte)FileTransferNetOperate.Request);
            m.Writer.Write(id.ToByteArray());
            // Only the file name part of the path is written, followed by the size as an Int64.
            m.Writer.WriteUTF8(Path.GetFileName(filename));
            m.Writer.Write(fileSize);
            SetMessage(MessageCode.FileTransfer);
        }
        #endregion
    }
}
