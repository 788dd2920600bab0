/*
 * A chamber blacklist entry, an id and a name, paired with an IsSelected flag that starts false;
 * all three are plain read/write properties with no checks.
 */
namespace Torridex.Service.Data {
    public class SelectableChamberBlacklist {
        
        private bool _isSelected;
        private int _id;
        private string _name;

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
