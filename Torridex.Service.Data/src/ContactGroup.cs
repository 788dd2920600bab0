/*
 * Bindable contact group in which every setter stores its value and then raises PropertyChanged
 * with the property name, even when the value is unchanged. TotalNumber and OnlineNumber are
 * stored as given and are not counted from Contacts.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Torridex.Service.Data {
    public class ContactGroup : INotifyPropertyChanged {
        
        private string _name;
        private int _totalNumber;
        private int _onlineNumber;
        private ObservableCollection<Contact> _contacts;

        public string Name {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        private int _id;

        public int Id {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        public int TotalNumber {
            get { return _totalNumber; }
            set { _totalNumber = value; OnPropertyChanged("TotalNumber"); }
        }

        public int OnlineNumber {
            get { return _onlineNumber; }
            set { _onlineNumber = value; OnPropertyChanged("OnlineNumber");}
        }

        public ObservableCollection<Contact> Contacts {
            get { return _contacts; }
            // Raises a change only when the whole collection is replaced; item changes come from
            // the collection's own events.
            set { _contacts = value; OnPropertyChanged("Contacts"); }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) {
            // The local copy keeps a handler removed on another thread from nulling the event
            // between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
