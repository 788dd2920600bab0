/*
 * Two exception types, one for a missing animation source and one for a wrongly used source. Each
 * stores a source name and type, and the second also a description. The constructor writes the
 * ToString text to a log file through ErrorOutput, so a log file appears as soon as the exception
 * is created, even if it is never thrown.
 */
using System;

namespace Torridex.SkeletalAnimation
{
    /// <summary> 缺失骨骼动画源异常 </summary>
    public class LackSrcException : ApplicationException
    {
        public string SrcName
        {
            get { return _src_name; }
        }
        public string SrcType
        {
            get { return _src_type; }
        }

        public LackSrcException(string src_name, string src_type)
        {
            _src_name = src_name;
            _src_type = src_type;

            ErrorOutput.OutToFile(this.ToString());
        }
        /// <summary>
        /// The base part adds the type name and message. No stack trace exists at construction
        /// time, so the logged text carries none.
        /// </summary>
        public override string ToString()
        {
            return "LackSrcTypeException:\r\nsource name: " + _src_name
                + "\r\nsource type:" + _src_type +
                "\r\n base: " + base.ToString();
        }

        private string _src_name;
        private string _src_type;

    }

    /// <summary> 骨骼动画使用错误异常 </summary>
    public class ErrorSrcTypeException : ApplicationException
    {
        public string SrcName
        {
            get { return _src_name; }
        }
        public string SrcType
        {
            get { return _src_type; }
        }
        public string Describe
        {
            get { return _describe; }
        }
        public ErrorSrcTypeException(string name,string type,string describe)
        {
            _src_name = name;
            _src_type = type;
            _describe = describe;

            ErrorOutput.OutToFile(this.ToString());
        }
        public override string ToString()
        {
            return "ErrorSrcTypeException:\r\nsource name: " 
                + _src_name
                + "\r\nsource type:" 
                + _src_type + 
                "\r\ndescribe:" + _describe
                + "\r\n base: " + base.ToString();
        }
        private string _src_name;
        private string _src_type;
        private string _describe;

    }
}
