using System;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Torridex.Service;

namespace Torridex.Client
{
    [ComVisible(true)]
    public class ScriptingHelper
    {
        private string _Url;
        private string _InstanceName;

        public string Url
        {
            get
            {
                return _Url;
            }
            set
            {
                _Url = value;
            }
        }

        public string InstanceName
        {
            get
            {
                return _InstanceName;
            }
            set
            {
                _InstanceName = value;
            }
        }

        /// <summary>
        /// Always returns an empty string, because the queued action runs later on the current
        /// thread's dispatcher.
        /// </summary>
        public string BeginInvoke(string json)
        {
            string returnJson = string.Empty;

            try
            {
                Action<string> action = new Action<string>((jsonString) =>
                {
                   
                });
                // If the calling thread has no running message loop, the queued action never runs.
                Dispatcher.CurrentDispatcher.BeginInvoke(action, json);
            }
            catch (Exception er)
            {
               
            }

            return returnJson;
        }
    }
}
