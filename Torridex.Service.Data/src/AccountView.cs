/*
 * Maps rows of an account view as an Entity Framework entity whose key spans six properties: ID,
 * EmailAddress, Password, Name, Sex and PortraitUpdateTime. It carries Account's columns together
 * with AccountDetail's location, signature and portrait fields, but not QQ, PortraitData or
 * Avatar. Every key setter returns early when the value is unchanged, while the non-key setters
 * report on every write. CreateAccountView takes exactly the six key values, because all of them
 * are non-nullable.
 */
namespace Torridex.Service.Data {
    using System;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [Serializable()]
    [DataContract(IsReference=true)]
    [EdmEntityTypeAttribute(NamespaceName="Torridex.Database", Name="AccountView")]
    public class AccountView : EntityObject {
        /// <summary>
        /// Create a new AccountView object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="emailAddress">Initial value of the EmailAddress property.</param>
        /// <param name="password">Initial value of the Password property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="sex">Initial value of the Sex property.</param>
        /// <param name="portraitUpdateTime">Initial value of the PortraitUpdateTime property.</param>
        public static AccountView CreateAccountView(int id, string emailAddress, string password, string name, int sex, global::System.DateTime portraitUpdateTime) {
            // All six arguments are parts of the composite key, so a view built here is identified
            // by the whole tuple. Two views with the same ID but a different Name count as
            // different entities to the context.
            AccountView accountView = new AccountView();
            accountView.ID = id;
            accountView.EmailAddress = emailAddress;
            accountView.Password = password;
            accountView.Name = name;
            accountView.Sex = sex;
            accountView.PortraitUpdateTime = portraitUpdateTime;
            return accountView;
        }
    
        #region 基元属性

        private int _ID;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int ID {
            get {
                return _ID;
            }
            set {
                // Every key setter here follows the same pattern: it compares first, and only if
                // the value differs does it raise Changing, write the field and raise Changed.
                // Writing an equal value therefore leaves the entity unmodified.
                if (_ID != value) {
                    this.ReportPropertyChanging("ID");
                    this._ID = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ID");
                }
            }
        }
    
        private string _EmailAddress;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public string EmailAddress {
            get {
                return _EmailAddress;
            }
            set {
                // For strings, != compares values, so assigning an equal string that was built
                // separately counts as no change.
                if (_EmailAddress != value) {
                    this.ReportPropertyChanging("EmailAddress");
                    // The false flag marks each string key as non-nullable, matching
                    // IsNullable=false on its attribute.
                    this._EmailAddress = StructuralObject.SetValidValue(value, false);
                    this.ReportPropertyChanged("EmailAddress");
                }
            }
        }
    
        private string _Password;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public string Password {
            get {
                return _Password;
            }
            set {
                // Password is part of this entity's key, unlike on Account, so changing it on a
                // tracked view is a key change rather than an ordinary property edit.
                if (_Password != value) {
                    this.ReportPropertyChanging("Password");
                    this._Password = StructuralObject.SetValidValue(value, false);
                    this.ReportPropertyChanged("Password");
                }
            }
        }
    
        private string _Name;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public string Name {
            get {
                return _Name;
            }
            set {
                if (_Name != value) {
                    this.ReportPropertyChanging("Name");
                    this._Name = StructuralObject.SetValidValue(value, false);
                    this.ReportPropertyChanged("Name");
                }
            }
        }
    
        private int _Sex;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int Sex {
            get {
                return _Sex;
            }
            set {
                // Sex is also part of the key here, and comparing the ints before reporting keeps
                // equal writes away from the tracker.
                if (_Sex != value) {
                    this.ReportPropertyChanging("Sex");
                    this._Sex = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Sex");
                }
            }
        }
    
        private Nullable<long> _Salt;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<long> Salt {
            get {
                return _Salt;
            }
            set {
                // Salt is not part of the key and may be null, and like every non-key setter it
                // reports even when the value is unchanged.
                this.ReportPropertyChanging("Salt");
                this._Salt = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Salt");
            }
        }
    
        private string _CountryRegion;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string CountryRegion {
            get {
                return _CountryRegion;
            }
            set {
                // The location, signature and portrait strings from here on are optional non-key
                // columns, and passing true to SetValidValue lets them hold null.
                this.ReportPropertyChanging("CountryRegion");
                this._CountryRegion = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("CountryRegion");
            }
        }
    
        private string _State;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string State {
            get {
                return _State;
            }
            set {
                this.ReportPropertyChanging("State");
                this._State = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("State");
            }
        }
    
        private string _City;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string City {
            get {
                return _City;
            }
            set {
                this.ReportPropertyChanging("City");
                this._City = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("City");
            }
        }
    
        private string _Signature;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Signature {
            get {
                return _Signature;
            }
            set {
                this.ReportPropertyChanging("Signature");
                this._Signature = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Signature");
            }
        }
    
        private string _Portrait;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Portrait {
            get {
                return _Portrait;
            }
            set {
                // Portrait is an optional string here, while PortraitUpdateTime below is a
                // required key column, so a view row can have a timestamp without a portrait.
                this.ReportPropertyChanging("Portrait");
                this._Portrait = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Portrait");
            }
        }
    
        private global::System.DateTime _PortraitUpdateTime;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime PortraitUpdateTime {
            get {
                return _PortraitUpdateTime;
            }
            set {
                // DateTime equality compares ticks and ignores Kind, so two values that differ
                // only in Kind count as equal and raise no notification.
                if (_PortraitUpdateTime != value) {
                    this.ReportPropertyChanging("PortraitUpdateTime");
                    this._PortraitUpdateTime = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("PortraitUpdateTime");
                }
            }
        }

        #endregion

    }
}
