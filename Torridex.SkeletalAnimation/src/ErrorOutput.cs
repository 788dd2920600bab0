/*
 * Writes an error text to a new file under Error/Animation. It creates both directories when they
 * are missing and puts the local date and time, down to the second, in the file name.
 */
using System;
using System.IO;

namespace Torridex.SkeletalAnimation
{
    /// <summary> 内部使用的错误处理类 </summary>
    class ErrorOutput
    {
        public static void OutToFile(string text)
        {
            DateTime d_t = DateTime.Now;
            if (!Directory.Exists("Error"))
            {
                Directory.CreateDirectory("Error");
            }
            if (!Directory.Exists(@"Error//Animation"))
            {
                Directory.CreateDirectory(@"Error//Animation");
            }
            // Two calls in the same second produce the same name, and this StreamWriter
            // constructor overwrites the earlier file.
            using (StreamWriter sw =
                new StreamWriter(@"Error//Animation//log." + d_t.Year.ToString() + "_" + d_t.Month.ToString() + "_" + d_t.Day + "_" + d_t.Hour + "_" + d_t.Minute + "_" + d_t.Second + ".txt"))
            {
                sw.Write(text);
            }
        }
    }
}
