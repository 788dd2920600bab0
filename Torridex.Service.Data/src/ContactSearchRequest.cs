/*
 * Contact search criteria: an id, an email address and a name, each a plain read/write property
 * with no checks, so unset strings stay null and Id stays 0.
 */
namespace Torridex.Service.Data {

	public class ContactSearchRequest {

        private int _id;

        private string _emailAddress;

        private string _name;

        public int Id {
            get { return _id; }
            set { _id = value; }
        }

        public string EmailAddress {
            get { return _emailAddress; }
            set { _emailAddress = value; }
        }

        public string Name {
            get { return _name; }
            set { _name = value; }
        }

    }
}
