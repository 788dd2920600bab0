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

        public ScriptingHelper(WebContent webContent)
        {
            _Url = webContent.Url;
            _InstanceName = webContent.InstanceName;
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
        /// Runs the call on the page's (UI) thread and returns its JSON result; action methods
        /// return an empty string.
        /// </summary>
        public string BeginInvoke(string json)
        {
            string returnJson = string.Empty;

            try
            {
                Action<string> action = new Action<string>((jsonString) =>
                {
                    InvokeParser.Parse(jsonString, InstanceName, Url, ref returnJson);
                });
                // The page calls on the UI thread, so the call runs inline and its result is returned.
                Dispatcher.CurrentDispatcher.Invoke(action, json);
            }
            catch (Exception er)
            {
                DebugViewer.ShowException(er);
            }

            return returnJson;
        }
    }
}
