/*
 * Holds one string path in a plain get/set property, with no checks on the value.
 */
using System.IO;

namespace Torridex.Client
{
    public class Portrait
    {
        public string Path
        {
            get
            {
                return _Path;
            }
            set
            {
                _Path = value;
            }
        }

        private string _Path;
    }
}
