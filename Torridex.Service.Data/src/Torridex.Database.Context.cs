using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.EntityClient;

namespace Torridex.Service.Data {
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    public class TorridexEntities : ObjectContext {
        #region 构造函数
        /// <summary>
        /// Initializes a new TorridexEntities object using the connection string found in the 'TorridexEntities' section of the application configuration file.
        /// </summary>
        public TorridexEntities()
            : base("name=TorridexEntities", "TorridexEntities") {
            // Lazy loading is switched on in all three constructors. Related entities reached
            // through navigation properties are fetched on first access, and that access needs
            // this context to still be open.
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Initialize a new TorridexEntities object.
        /// </summary>
        public TorridexEntities(string connectionString)
            : base(connectionString, "TorridexEntities") {
            // The string must be a full entity connection string, with model metadata and
            // provider, not a plain database connection string.
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Initialize a new TorridexEntities object.
        /// </summary>
        public TorridexEntities(EntityConnection connection)
            : base(connection, "TorridexEntities") {
            // An existing EntityConnection is used as given. The container name still has to match
            // the model the connection's metadata describes.
            this.ContextOptions.LazyLoadingEnabled = true;
        }
        #endregion
        #region ObjectSet 属性
        /// <summary>
        /// Each set is created on its first read and then reused for the lifetime of this context,
        /// so repeated reads return the same ObjectSet instance.
        /// </summary>
        private ObjectSet<Account> _Account;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Account> Account {
            get {
                if ((_Account == null)) {
                    // The string must match the entity set name in the model container exactly. A
                    // mismatch throws on the first read of this property, not when the context is
                    // constructed.
                    _Account = base.CreateObjectSet<Account>("Account");
                }
                return _Account;
            }
        }

        private ObjectSet<AccountDetail> _AccountDetail;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<AccountDetail> AccountDetail {
            get {
                if ((_AccountDetail == null)) {
                    _AccountDetail = base.CreateObjectSet<AccountDetail>("AccountDetail");
                }
                return _AccountDetail;
            }
        }

        private ObjectSet<Chamber> _Chamber;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Chamber> Chamber {
            get {
                if ((_Chamber == null)) {
                    // Chamber, ChamberBlacklist, ChamberChannel, ChamberMember and ChamberPetition
                    // follow the same create-once pattern. Each is bound to its own set name.
                    _Chamber = base.CreateObjectSet<Chamber>("Chamber");
                }
                return _Chamber;
            }
        }

        private ObjectSet<ChamberBlacklist> _ChamberBlacklist;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ChamberBlacklist> ChamberBlacklist {
            get {
                if ((_ChamberBlacklist == null)) {
                    _ChamberBlacklist = base.CreateObjectSet<ChamberBlacklist>("ChamberBlacklist");
                }
                return _ChamberBlacklist;
            }
        }

        private ObjectSet<ChamberChannel> _ChamberChannel;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ChamberChannel> ChamberChannel {
            get {
                if ((_ChamberChannel == null)) {
                    _ChamberChannel = base.CreateObjectSet<ChamberChannel>("ChamberChannel");
                }
                return _ChamberChannel;
            }
        }

        private ObjectSet<ChamberMember> _ChamberMember;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ChamberMember> ChamberMember {
            get {
                if ((_ChamberMember == null)) {
                    _ChamberMember = base.CreateObjectSet<ChamberMember>("ChamberMember");
                }
                return _ChamberMember;
            }
        }

        private ObjectSet<ChamberPetition> _ChamberPetition;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ChamberPetition> ChamberPetition {
            get {
                if ((_ChamberPetition == null)) {
                    _ChamberPetition = base.CreateObjectSet<ChamberPetition>("ChamberPetition");
                }
                return _ChamberPetition;
            }
        }

        private ObjectSet<OfflineMessage> _OfflineMessage;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<OfflineMessage> OfflineMessage {
            get {
                if ((_OfflineMessage == null)) {
                    _OfflineMessage = base.CreateObjectSet<OfflineMessage>("OfflineMessage");
                }
                return _OfflineMessage;
            }
        }

        private ObjectSet<Relation> _Relation;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Relation> Relation {
            get {
                if ((_Relation == null)) {
                    _Relation = base.CreateObjectSet<Relation>("Relation");
                }
                return _Relation;
            }
        }

        private ObjectSet<SpecialGallery> _SpecialGallery;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<SpecialGallery> SpecialGallery {
            get {
                if ((_SpecialGallery == null)) {
                    _SpecialGallery = base.CreateObjectSet<SpecialGallery>("SpecialGallery");
                }
                return _SpecialGallery;
            }
        }

        /// <summary>
        /// AccountView, ChamberView and ChamberUserView are exposed like the table-backed sets.
        /// AccountView is keyed on six members rather than on ID alone.
        /// </summary>
        private ObjectSet<AccountView> _AccountView;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<AccountView> AccountView {
            get {
                if ((_AccountView == null)) {
                    _AccountView = base.CreateObjectSet<AccountView>("AccountView");
                }
                return _AccountView;
            }
        }

        private ObjectSet<ChamberView> _ChamberView;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ChamberView> ChamberView {
            get {
                if ((_ChamberView == null)) {
                    _ChamberView = base.CreateObjectSet<ChamberView>("ChamberView");
                }
                return _ChamberView;
            }
        }

        private ObjectSet<Contact> _Contact;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Contact> Contact {
            get {
                if ((_Contact == null)) {
                    // Contact appears after the view sets here, but set order has no effect; each
                    // property only resolves its own name.
                    _Contact = base.CreateObjectSet<Contact>("Contact");
                }
                return _Contact;
            }
        }

        private ObjectSet<ChamberUserView> _ChamberUserView;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ChamberUserView> ChamberUserView {
            get {
                if ((_ChamberUserView == null)) {
                    _ChamberUserView = base.CreateObjectSet<ChamberUserView>("ChamberUserView");
                }
                return _ChamberUserView;
            }
        }

        #endregion

        #region AddTo 方法
        /// <summary>
        /// Deprecated Method for adding a new object to the Account EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToAccount(Account account) {
            // AddObject only puts the object into the Added state of this context. No row is
            // written until SaveChanges. An object already attached to another context cannot be
            // added here.
            base.AddObject("Account", account);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the AccountDetail EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToAccountDetail(AccountDetail accountDetail) {
            // These AddTo methods and the Add method of the matching ObjectSet property reach the
            // same entity set. The string names must stay in step with the property getters above.
            base.AddObject("AccountDetail", accountDetail);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Chamber EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToChamber(Chamber chamber) {
            base.AddObject("Chamber", chamber);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the ChamberBlacklist EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToChamberBlacklist(ChamberBlacklist chamberBlacklist) {
            base.AddObject("ChamberBlacklist", chamberBlacklist);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the ChamberChannel EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToChamberChannel(ChamberChannel chamberChannel) {
            base.AddObject("ChamberChannel", chamberChannel);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the ChamberMember EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToChamberMember(ChamberMember chamberMember) {
            base.AddObject("ChamberMember", chamberMember);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the ChamberPetition EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToChamberPetition(ChamberPetition chamberPetition) {
            base.AddObject("ChamberPetition", chamberPetition);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the OfflineMessage EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToOfflineMessage(OfflineMessage offlineMessage) {
            base.AddObject("OfflineMessage", offlineMessage);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Relation EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToRelation(Relation relation) {
            base.AddObject("Relation", relation);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the SpecialGallery EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToSpecialGallery(SpecialGallery specialGallery) {
            base.AddObject("SpecialGallery", specialGallery);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the AccountView EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToAccountView(AccountView accountView) {
            // The same Added-until-SaveChanges rule applies to the view-backed sets.
            base.AddObject("AccountView", accountView);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the ChamberView EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToChamberView(ChamberView chamberView) {
            base.AddObject("ChamberView", chamberView);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Contact EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToContact(Contact contact) {
            base.AddObject("Contact", contact);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the ChamberUserView EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToChamberUserView(ChamberUserView chamberUserView) {
            base.AddObject("ChamberUserView", chamberUserView);
        }

        #endregion
    
    }
}
