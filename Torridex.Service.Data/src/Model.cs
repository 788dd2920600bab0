/*
 * Defines Entity Framework entity classes for six types of the Torridex.Database model: Contact,
 * ChamberView, ChamberMember, ChamberPetition, ChamberUserView and ChamberChannel. Every mapped
 * scalar property uses the same setter sequence: ReportPropertyChanging, then
 * StructuralObject.SetValidValue, then ReportPropertyChanged. This lets an attached context's
 * change tracker capture the original value before the field changes, and listeners see
 * PropertyChanging and PropertyChanged around the change. Properties that form the entity key add
 * an equality guard and report nothing when the value is unchanged, while non-key ones report on
 * every assignment. Each class has a static Create method that fills all its non-nullable mapped
 * properties on a new, detached instance. Several classes also hold unmapped runtime state, such
 * as status, endpoint, position or online count, which never reaches the change tracker and is
 * serialized only when marked DataMember.
 */
namespace Torridex.Service.Data
{
    using System;
    using System.Data.Entity.Core.EntityClient;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Entity mapped to the Contact type of the Torridex.Database model. IsReference=true makes the
    /// data contract serializer keep object identity, so a graph that reaches the same contact
    /// twice sends it once and rebuilds one shared instance.
    /// </summary>
    [EdmEntityType(NamespaceName="Torridex.Database", Name="Contact")]
    [Serializable()]
    [DataContract(IsReference=true)]
    public partial class Contact : EntityObject
    {
        /// <summary>
        /// Fills exactly the six non-nullable mapped properties, which are also the six parts of
        /// the entity key; GroupName, Comment, CountryRegion, State, City, Signature and Portrait
        /// stay null. The fields start at their defaults, so an argument equal to the default (0
        /// for id, null for emailAddress or name) fails the equality guard in its setter and is
        /// left as is without passing through SetValidValue.
        /// </summary>
        public static Contact CreateContact(int id, int accountID, string emailAddress, string name, int sex, System.DateTime portraitUpdateTime)
        {
            // The new instance is not attached to any context, so assigning its key properties
            // here does not run into the rule that forbids changing the key of a tracked entity.
            Contact contact = new Contact();
            contact.ID = id;
            contact.AccountID = accountID;
            contact.EmailAddress = emailAddress;
            contact.Name = name;
            contact.Sex = sex;
            contact.PortraitUpdateTime = portraitUpdateTime;
            return contact;
        }
        /// <summary>
        /// Contact's entity key is composite: ID, AccountID, EmailAddress, Name, Sex and
        /// PortraitUpdateTime. The context treats two rows as the same entity only when all six
        /// values match, so a change to any of them on a tracked contact is a key change.
        /// </summary>
        private int _ID;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public int ID
        {
            get
            {
                return _ID;
            }
            set
            {
                // The guard lets a tracked entity be given its current key value again without
                // reporting a change; Entity Framework throws InvalidOperationException when a key
                // property of a tracked entity is reported as changing.
                if (_ID != value)
                {
                    // ReportPropertyChanging must come before the field is written so the tracker
                    // can record the original value; ReportPropertyChanged afterwards marks the
                    // property modified and raises PropertyChanged.
                    ReportPropertyChanging("ID");
                    // For a non-nullable value type SetValidValue returns the value unchanged; it
                    // is called only to keep every mapped setter on one pattern.
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                }
            }
        }
        private int _AccountID;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public int AccountID
        {
            get
            {
                return _AccountID;
            }
            set
            {
                if (_AccountID != value)
                {
                    ReportPropertyChanging("AccountID");
                    _AccountID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("AccountID");
                }
            }
        }
        private string _GroupName;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string GroupName
        {
            get
            {
                return _GroupName;
            }
            set
            {
                // Non-key property, so there is no equality guard: assigning the same text again
                // still raises both notifications.
                ReportPropertyChanging("GroupName");
                // The true argument allows null, matching IsNullable=true in the mapping.
                _GroupName = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("GroupName");
            }
        }
        private string _Comment;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string Comment
        {
            get
            {
                return _Comment;
            }
            set
            {
                ReportPropertyChanging("Comment");
                _Comment = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Comment");
            }
        }
        private string _EmailAddress;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public string EmailAddress
        {
            get
            {
                return _EmailAddress;
            }
            set
            {
                // String comparison with != is by value, so assigning equal text held in a
                // different string instance reports no change.
                if (_EmailAddress != value)
                {
                    ReportPropertyChanging("EmailAddress");
                    // With false, SetValidValue throws ConstraintException on null; because of the
                    // guard above, a null only reaches this call when the field currently holds a
                    // non-null address.
                    _EmailAddress = StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("EmailAddress");
                }
            }
        }
        private string _Name;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (_Name != value)
                {
                    ReportPropertyChanging("Name");
                    // Same null rule as EmailAddress: null is rejected here only when the field
                    // currently holds a name.
                    _Name = StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("Name");
                }
            }
        }
        private int _Sex;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public int Sex
        {
            get
            {
                return _Sex;
            }
            set
            {
                if (_Sex != value)
                {
                    ReportPropertyChanging("Sex");
                    _Sex = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Sex");
                }
            }
        }
        private string _CountryRegion;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string CountryRegion
        {
            get
            {
                return _CountryRegion;
            }
            set
            {
                ReportPropertyChanging("CountryRegion");
                _CountryRegion = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("CountryRegion");
            }
        }
        private string _State;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string State
        {
            get
            {
                return _State;
            }
            set
            {
                ReportPropertyChanging("State");
                _State = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("State");
            }
        }
        private string _City;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string City
        {
            get
            {
                return _City;
            }
            set
            {
                ReportPropertyChanging("City");
                _City = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("City");
            }
        }
        private string _Signature;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string Signature
        {
            get
            {
                return _Signature;
            }
            set
            {
                ReportPropertyChanging("Signature");
                _Signature = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Signature");
            }
        }
        private string _Portrait;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string Portrait
        {
            get
            {
                return _Portrait;
            }
            set
            {
                ReportPropertyChanging("Portrait");
                _Portrait = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Portrait");
            }
        }
        private System.DateTime _PortraitUpdateTime;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public System.DateTime PortraitUpdateTime
        {
            get
            {
                return _PortraitUpdateTime;
            }
            set
            {
                // DateTime equality compares ticks only and ignores Kind, so a value that differs
                // from the stored one only in Kind counts as unchanged and is not written.
                if (_PortraitUpdateTime != value)
                {
                    ReportPropertyChanging("PortraitUpdateTime");
                    _PortraitUpdateTime = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("PortraitUpdateTime");
                }
            }
        }
        /// <summary>
        /// Status has no EdmScalarProperty attribute, so it is not read from or written to the
        /// database; DataMember still includes it when the contact is serialized.
        /// </summary>
        private Data.ContactStatus _status;
        [DataMember()]
        public Data.ContactStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                // OnPropertyChanged raises PropertyChanged without going through the change
                // tracker, so setting Status never marks the entity modified; it is raised even
                // when the same value is assigned again.
                OnPropertyChanged("Status");
            }
        }
        /// <summary>
        /// EndPoint is also not mapped to the model. It is part of the serialized contract along
        /// with the rest of the contact, as its "address:port" text: IPEndPoint itself is no data
        /// contract type on .NET.
        /// </summary>
        private System.Net.IPEndPoint _endPoint;
        /// <summary>
        /// Not a DataMember itself; its value crosses the wire through EndPointText below.
        /// </summary>
        public System.Net.IPEndPoint EndPoint
        {
            get
            {
                return _endPoint;
            }
            set
            {
                _endPoint = value;
                OnPropertyChanged("EndPoint");
            }
        }
        /// <summary>
        /// The data contract serializer also reads and writes private members marked DataMember;
        /// the Name keeps the element called EndPoint even though the property is named
        /// differently.
        /// </summary>
        [DataMember(Name="EndPoint")]
        private string EndPointText
        {
            get
            {
                // IPEndPoint.ToString gives the address followed by a colon and the port, with
                // IPv6 addresses in square brackets; a missing endpoint serializes as null.
                return _endPoint == null ? null : _endPoint.ToString();
            }
            set
            {
                // IPEndPoint.Parse reads the same address:port text back and throws
                // FormatException for text it cannot read. Unlike the EndPoint setter, this path
                // raises no PropertyChanged.
                _endPoint = value == null ? null : System.Net.IPEndPoint.Parse(value);
            }
        }
    }
    
    [EdmEntityType(NamespaceName="Torridex.Database", Name="ChamberView")]
    [Serializable()]
    [DataContract(IsReference=true)]
    public partial class ChamberView : EntityObject
    {
        /// <summary>
        /// Fills the four non-nullable mapped properties, which together form the key; Name,
        /// Comment, the three Category values and Icon stay null.
        /// </summary>
        public static ChamberView CreateChamberView(int id, bool recommended, short role, int accountID)
        {
            ChamberView chamberView = new ChamberView();
            chamberView.ID = id;
            chamberView.Recommended = recommended;
            chamberView.Role = role;
            chamberView.AccountID = accountID;
            return chamberView;
        }
        /// <summary>
        /// ChamberView's key is composite: ID, Recommended, Role and AccountID. All four must match
        /// for two rows to resolve to one entity.
        /// </summary>
        private int _ID;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public int ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                }
            }
        }
        private string _Name;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Name");
            }
        }
        private string _Comment;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string Comment
        {
            get
            {
                return _Comment;
            }
            set
            {
                ReportPropertyChanging("Comment");
                _Comment = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Comment");
            }
        }
        private bool _Recommended;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public bool Recommended
        {
            get
            {
                return _Recommended;
            }
            set
            {
                // Equality guard as for every key property, here on a bool: assigning the current
                // value reports nothing.
                if (_Recommended != value)
                {
                    ReportPropertyChanging("Recommended");
                    _Recommended = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Recommended");
                }
            }
        }
        /// <summary>
        /// Nullable&lt;int&gt; passes through SetValidValue unchanged, null included; Category1 and
        /// Category2 follow the same rules.
        /// </summary>
        private Nullable<int> _Category0;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public Nullable<int> Category0
        {
            get
            {
                return _Category0;
            }
            set
            {
                ReportPropertyChanging("Category0");
                _Category0 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Category0");
            }
        }
        private Nullable<int> _Category1;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public Nullable<int> Category1
        {
            get
            {
                return _Category1;
            }
            set
            {
                ReportPropertyChanging("Category1");
                _Category1 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Category1");
            }
        }
        private Nullable<int> _Category2;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public Nullable<int> Category2
        {
            get
            {
                return _Category2;
            }
            set
            {
                ReportPropertyChanging("Category2");
                _Category2 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Category2");
            }
        }
        private string _Icon;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string Icon
        {
            get
            {
                return _Icon;
            }
            set
            {
                ReportPropertyChanging("Icon");
                _Icon = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Icon");
            }
        }
        /// <summary>
        /// Part of the composite key, so the same key-change rule applies as for ID.
        /// </summary>
        private short _Role;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public short Role
        {
            get
            {
                return _Role;
            }
            set
            {
                if (_Role != value)
                {
                    ReportPropertyChanging("Role");
                    _Role = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Role");
                }
            }
        }
        private int _AccountID;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public int AccountID
        {
            get
            {
                return _AccountID;
            }
            set
            {
                if (_AccountID != value)
                {
                    ReportPropertyChanging("AccountID");
                    _AccountID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("AccountID");
                }
            }
        }
    }
    
    /// <summary>
    /// Here only ID is the key, so ChamberID, AccountID, Role and ChannelID can be changed on a
    /// tracked entity. The class is declared without partial, so no other file can add members to
    /// it.
    /// </summary>
    [EdmEntityType(NamespaceName="Torridex.Database", Name="ChamberMember")]
    [Serializable()]
    [DataContract(IsReference=true)]
    public class ChamberMember : EntityObject
    {
        /// <summary>
        /// Sets all five non-nullable mapped properties; the class has no nullable ones.
        /// </summary>
        public static ChamberMember CreateChamberMember(int id, int chamberID, int accountID, short role, int channelID)
        {
            ChamberMember chamberMember = new ChamberMember();
            chamberMember.ID = id;
            chamberMember.ChamberID = chamberID;
            chamberMember.AccountID = accountID;
            chamberMember.Role = role;
            chamberMember.ChannelID = channelID;
            return chamberMember;
        }
        private int _ID;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public int ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                }
            }
        }
        private int _ChamberID;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public int ChamberID
        {
            get
            {
                return _ChamberID;
            }
            // Non-key, non-nullable int: no guard, so every assignment is reported and the
            // property is marked modified on a tracked entity even when the value repeats.
            set
            {
                ReportPropertyChanging("ChamberID");
                _ChamberID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChamberID");
            }
        }
        private int _AccountID;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public int AccountID
        {
            get
            {
                return _AccountID;
            }
            set
            {
                ReportPropertyChanging("AccountID");
                _AccountID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AccountID");
            }
        }
        private short _Role;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public short Role
        {
            get
            {
                return _Role;
            }
            set
            {
                ReportPropertyChanging("Role");
                _Role = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Role");
            }
        }
        private int _ChannelID;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public int ChannelID
        {
            get
            {
                return _ChannelID;
            }
            set
            {
                // Same unguarded reporting as ChamberID and AccountID.
                ReportPropertyChanging("ChannelID");
                _ChannelID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChannelID");
            }
        }
    }
    
    [EdmEntityType(NamespaceName="Torridex.Database", Name="ChamberPetition")]
    [Serializable()]
    [DataContract(IsReference=true)]
    public class ChamberPetition : EntityObject
    {
        /// <summary>
        /// Sets the three non-nullable properties; Reason stays null.
        /// </summary>
        public static ChamberPetition CreateChamberPetition(int id, int chamberID, int accountID)
        {
            ChamberPetition chamberPetition = new ChamberPetition();
            chamberPetition.ID = id;
            chamberPetition.ChamberID = chamberID;
            chamberPetition.AccountID = accountID;
            return chamberPetition;
        }
        /// <summary>
        /// ID is the only key property of ChamberPetition.
        /// </summary>
        private int _ID;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public int ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                }
            }
        }
        private int _ChamberID;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public int ChamberID
        {
            get
            {
                return _ChamberID;
            }
            set
            {
                ReportPropertyChanging("ChamberID");
                _ChamberID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChamberID");
            }
        }
        private int _AccountID;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public int AccountID
        {
            get
            {
                return _AccountID;
            }
            set
            {
                ReportPropertyChanging("AccountID");
                _AccountID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AccountID");
            }
        }
        private string _Reason;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string Reason
        {
            get
            {
                return _Reason;
            }
            // Nullable string: null is accepted and every assignment raises both notifications.
            set
            {
                ReportPropertyChanging("Reason");
                _Reason = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Reason");
            }
        }
    }
    
    [EdmEntityType(NamespaceName="Torridex.Database", Name="ChamberUserView")]
    [Serializable()]
    [DataContract(IsReference=true)]
    public partial class ChamberUserView : EntityObject
    {
        /// <summary>
        /// The first parameter is chamberID, not id; all five arguments go into key properties, so
        /// swapping chamberID and id produces a different entity identity.
        /// </summary>
        public static ChamberUserView CreateChamberUserView(int chamberID, int id, string name, short role, int channelID)
        {
            ChamberUserView chamberUserView = new ChamberUserView();
            chamberUserView.ChamberID = chamberID;
            chamberUserView.ID = id;
            chamberUserView.Name = name;
            chamberUserView.Role = role;
            chamberUserView.ChannelID = channelID;
            return chamberUserView;
        }
        /// <summary>
        /// ChamberUserView's key is composite: ChamberID, ID, Name, Role and ChannelID. Avatar and
        /// Portrait are the only mapped properties outside it.
        /// </summary>
        private int _ChamberID;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public int ChamberID
        {
            get
            {
                return _ChamberID;
            }
            set
            {
                if (_ChamberID != value)
                {
                    ReportPropertyChanging("ChamberID");
                    _ChamberID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ChamberID");
                }
            }
        }
        private int _ID;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public int ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                }
            }
        }
        private string _Name;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (_Name != value)
                {
                    ReportPropertyChanging("Name");
                    // A null name is rejected by SetValidValue only when the field already holds a
                    // name, because the guard skips equal values.
                    _Name = StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("Name");
                }
            }
        }
        private short _Role;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public short Role
        {
            get
            {
                return _Role;
            }
            set
            {
                if (_Role != value)
                {
                    ReportPropertyChanging("Role");
                    _Role = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Role");
                }
            }
        }
        /// <summary>
        /// Nullable&lt;long&gt; passes through SetValidValue unchanged, null included.
        /// </summary>
        private Nullable<long> _Avatar;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public Nullable<long> Avatar
        {
            get
            {
                return _Avatar;
            }
            set
            {
                ReportPropertyChanging("Avatar");
                _Avatar = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Avatar");
            }
        }
        private string _Portrait;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string Portrait
        {
            get
            {
                return _Portrait;
            }
            set
            {
                ReportPropertyChanging("Portrait");
                _Portrait = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Portrait");
            }
        }
        private int _ChannelID;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public int ChannelID
        {
            get
            {
                return _ChannelID;
            }
            set
            {
                if (_ChannelID != value)
                {
                    ReportPropertyChanging("ChannelID");
                    _ChannelID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ChannelID");
                }
            }
        }
        /// <summary>
        /// Tag is neither mapped nor a DataMember and raises no notification; any object placed
        /// here stays on this instance only and is absent from a deserialized copy.
        /// </summary>
        private object _tag;
        public object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }
        private ContactStatus _status;
        /// <summary>
        /// Serialized with the entity but not mapped; the setter raises PropertyChanged on every
        /// assignment and never touches the change tracker.
        /// </summary>
        [DataMember()]
        public ContactStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }
        /// <summary>
        /// Not a DataMember, so it is not serialized. The data contract serializer does not run
        /// field initializers, but a deserialized instance still reads false because that is the
        /// bool default; setting it raises no notification.
        /// </summary>
        private bool _virtualSceneActived = false;
        public bool VirtualSceneActived
        {
            get
            {
                return _virtualSceneActived;
            }
            set
            {
                _virtualSceneActived = value;
            }
        }
        /// <summary>
        /// Serialized but not mapped, and the setter raises no PropertyChanged, so bound listeners
        /// are not told when Position changes; Behavior and Direction below behave the same way.
        /// </summary>
        private Float3 _position;
        [DataMember()]
        public Float3 Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
            }
        }
        /// <summary>
        /// A plain byte stored as given; nothing here limits which values are used.
        /// </summary>
        private byte _behavior;
        [DataMember()]
        public byte Behavior
        {
            get
            {
                return _behavior;
            }
            set
            {
                _behavior = value;
            }
        }
        /// <summary>
        /// Serialized but not mapped, with no change notification, like Position.
        /// </summary>
        private Float3 _direction;
        [DataMember()]
        public Float3 Direction
        {
            get
            {
                return _direction;
            }
            set
            {
                _direction = value;
            }
        }
    }
    
    [EdmEntityType(NamespaceName="Torridex.Database", Name="ChamberChannel")]
    [Serializable()]
    [DataContract(IsReference=true)]
    public partial class ChamberChannel : EntityObject
    {
        /// <summary>
        /// Sets the three non-nullable mapped properties; every other mapped property of the
        /// channel stays null.
        /// </summary>
        public static ChamberChannel CreateChamberChannel(int id, int chamberID, int sortID)
        {
            ChamberChannel chamberChannel = new ChamberChannel();
            chamberChannel.ID = id;
            chamberChannel.ChamberID = chamberID;
            chamberChannel.SortID = sortID;
            return chamberChannel;
        }
        /// <summary>
        /// ID is the only key property of ChamberChannel, so the other mapped properties can change
        /// on a tracked channel.
        /// </summary>
        private int _ID;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public int ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                }
            }
        }
        private string _Name;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Name");
            }
        }
        private int _ChamberID;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public int ChamberID
        {
            get
            {
                return _ChamberID;
            }
            set
            {
                ReportPropertyChanging("ChamberID");
                _ChamberID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChamberID");
            }
        }
        /// <summary>
        /// Nullable&lt;int&gt;: null is allowed and passes through SetValidValue unchanged; Scene
        /// and Color follow the same rules.
        /// </summary>
        private Nullable<int> _Access;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public Nullable<int> Access
        {
            get
            {
                return _Access;
            }
            set
            {
                ReportPropertyChanging("Access");
                _Access = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Access");
            }
        }
        private string _Comment;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string Comment
        {
            get
            {
                return _Comment;
            }
            set
            {
                ReportPropertyChanging("Comment");
                _Comment = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Comment");
            }
        }
        private Nullable<int> _Scene;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public Nullable<int> Scene
        {
            get
            {
                return _Scene;
            }
            set
            {
                ReportPropertyChanging("Scene");
                _Scene = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Scene");
            }
        }
        private Nullable<int> _Color;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public Nullable<int> Color
        {
            get
            {
                return _Color;
            }
            set
            {
                ReportPropertyChanging("Color");
                _Color = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Color");
            }
        }
        private string _Icon;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string Icon
        {
            get
            {
                return _Icon;
            }
            set
            {
                ReportPropertyChanging("Icon");
                _Icon = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Icon");
            }
        }
        private string _Poster;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string Poster
        {
            get
            {
                return _Poster;
            }
            set
            {
                ReportPropertyChanging("Poster");
                _Poster = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Poster");
            }
        }
        private string _Password;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string Password
        {
            get
            {
                return _Password;
            }
            // Nullable string mapped like the others: null is accepted and each assignment is
            // reported.
            set
            {
                ReportPropertyChanging("Password");
                _Password = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Password");
            }
        }
        private Nullable<int> _UserLimit;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public Nullable<int> UserLimit
        {
            get
            {
                return _UserLimit;
            }
            // Null is allowed; no range is checked here, so zero or negative values are stored as
            // given.
            set
            {
                ReportPropertyChanging("UserLimit");
                _UserLimit = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("UserLimit");
            }
        }
        private int _SortID;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public int SortID
        {
            get
            {
                return _SortID;
            }
            // Non-nullable but not part of the key: no guard, so each assignment is reported even
            // when the value repeats.
            set
            {
                ReportPropertyChanging("SortID");
                _SortID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SortID");
            }
        }
        /// <summary>
        /// Not a DataMember, so a deserialized channel starts with false; it is also not mapped,
        /// and its setter only raises PropertyChanged.
        /// </summary>
        private bool _entered = false;
        public bool Entered
        {
            get
            {
                return _entered;
            }
            set
            {
                _entered = value;
                OnPropertyChanged("Entered");
            }
        }
        private int _onlineNumber;
        /// <summary>
        /// Serialized but not mapped, so the count is never saved to the database. The setter
        /// raises PropertyChanged on every assignment, including one that repeats the current
        /// value.
        /// </summary>
        [DataMember()]
        public int OnlineNumber
        {
            get
            {
                return _onlineNumber;
            }
            set
            {
                _onlineNumber = value;
                OnPropertyChanged("OnlineNumber");
            }
        }
    }
}
