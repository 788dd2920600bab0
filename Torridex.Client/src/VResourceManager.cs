/*
 * Sets up the temp folder and reads the XML data files in the program's Data folder into AppData
 * fields with XmlSerializer. GApp.ApplicationPath and GApp.ApplicationName must be set before
 * these methods run.
 */
using System.IO;
using System.Xml.Serialization;

namespace Torridex.Client
{
    /// <summary>
    /// 程序的本地资源：临时目录和随程序发布的数据文件。
    /// </summary>
    public static class VResourceManager
    {
        /// <summary>
        /// 消息图片的临时目录，不存在时创建。
        /// </summary>
        public static void InitializeTempPath()
        {
            GApp.TempPath = Path.Combine(Path.GetTempPath(), GApp.ApplicationName);
            // CreateDirectory leaves an existing folder as it is, so repeated calls are harmless.
            Directory.CreateDirectory(GApp.TempPath);
        }

        /// <summary>
        /// 读入随程序发布的数据。
        /// </summary>
        public static void InitializeResources()
        {
            // Files load one after another. A missing or malformed file throws out of this method,
            // and the AppData fields after it stay unset.
            LoadLocationData();
            AppData.ChamberSceneName = Load<XmlData.ChamberSceneName>("ChamberSceneName.xml");
            AppData.ChamberChannelColor = Load<XmlData.ChamberChannelColor>("ChamberChannelColor.xml");
            AppData.SpecialGalleryData = Load<XmlData.SpecialGalleryData>("SpecialGalleryData.xml");
        }

        /// <summary>
        /// 随程序发布的数据文件 Data/&lt;name&gt;。
        /// </summary>
        public static T Load<T>(string name)
        {
            // FileMode.Open throws when the file is absent, and nothing here catches it. The cast
            // assumes the file's root element matches T.
            using (FileStream fs = new FileStream(Path.Combine(GApp.ApplicationPath, "Data", name), FileMode.Open, FileAccess.Read))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(fs);
            }
        }

        /// <summary>
        /// 国家、省、城市数据（Data/Location.xml）读入 AppData.Location。
        /// </summary>
        public static void LoadLocationData()
        {
            using (FileStream fs = new FileStream(Path.Combine(GApp.ApplicationPath, "Data", "Location.xml"), FileMode.Open, FileAccess.Read))
            {
                AppData.Location = (XmlData.Location)new XmlSerializer(typeof(XmlData.Location)).Deserialize(fs);
            }
        }
    }
}
