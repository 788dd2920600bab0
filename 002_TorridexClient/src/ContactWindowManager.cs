using Torridex.Service.Data;
using System.Windows;

namespace Torridex.Client
{
    public static class ContactWindowManager
    {
        public static Window GetContactWindow(int id, out ContactContent cc)
        {
            // C# requires an out parameter to be assigned on every return path, so cc is set
            // before returning.
            cc = null;
            return null;

        }
        public static ContactContent OpenContactWindow(Contact contact)
        {
            return null;
        }
    }
}
