/*
 * A chamber petition entry holding an id, a name and a reason text, plus an IsSelected flag that
 * starts false. Like SelectableChamberBlacklist, it does nothing beyond storing the values.
 */
namespace Torridex.Service.Data {
    public class SelectableChamberPetition {

        private bool _isSelected;
        private int _id;
        private string _name;
        private string _reason;

        public string Reason {
            get { return _reason; }
            set { _reason = value; }
        }
        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        public int Id {
            get { return _id; }
            set { _id = value; }
        }

        public bool IsSelected {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

    }
}
