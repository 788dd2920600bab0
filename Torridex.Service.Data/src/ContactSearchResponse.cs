/*
 * One contact found by a search, with the same id, email address and name as ContactSearchRequest,
 * all plain read/write properties without validation.
 */
namespace Torridex.Service.Data {

	public class ContactSearchResponse {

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
