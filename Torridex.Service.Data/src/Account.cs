/*
 * Holds one account row as a change-tracked Entity Framework entity. Each property setter wraps
 * its field write in ReportPropertyChanging and ReportPropertyChanged, so the owning context can
 * record the old value and mark the property modified. CreateAccount fills the five non-nullable
 * columns in one call and leaves the nullable Salt unset. The DataContract attributes with
 * IsReference=true let an object graph that points at the same account twice serialize it once.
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
    [EdmEntityTypeAttribute(NamespaceName="Torridex.Database", Name="Account")]
    public class Account : EntityObject {
        /// <summary>
        /// Create a new Account object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="emailAddress">Initial value of the EmailAddress property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="password">Initial value of the Password property.</param>
        /// <param name="sex">Initial value of the Sex property.</param>
        public static Account CreateAccount(int id, string emailAddress, string name, string password, int sex) {
            // Only the non-nullable properties are set here, and Salt stays null until it is
            // assigned. Each assignment goes through the property setter, so the arguments get the
            // same handling as any later write.
            Account account = new Account();
            account.ID = id;
            account.EmailAddress = emailAddress;
            account.Name = name;
            account.Password = password;
            account.Sex = sex;
            return account;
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
                // ID is the entity key, and it is the only property that skips notifications when
                // the new value equals the current one. Writing 7 over 7 leaves the change tracker
                // untouched, while a real key change is reported like any other property.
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
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string EmailAddress {
            get {
                return _EmailAddress;
            }
            set {
                // Non-key setters report a change on every write, even when the value is the same,
                // so assigning the same email again still raises both notifications. The false
                // flag passed to SetValidValue marks the column as non-nullable, matching
                // IsNullable=false on the attribute.
                this.ReportPropertyChanging("EmailAddress");
                this._EmailAddress = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("EmailAddress");
            }
        }
    
        private string _Name;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Name {
            get {
                return _Name;
            }
            set {
                this.ReportPropertyChanging("Name");
                this._Name = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }
    
        private string _Password;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Password {
            get {
                return _Password;
            }
            set {
                this.ReportPropertyChanging("Password");
                // The setter stores Password exactly as given and does not transform it.
                this._Password = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Password");
            }
        }
    
        private int _Sex;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int Sex {
            get {
                return _Sex;
            }
            set {
                this.ReportPropertyChanging("Sex");
                // Sex is a plain int with no range check, so any integer, including a negative
                // one, is accepted and reported.
                this._Sex = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Sex");
            }
        }
    
        /// <summary>
        /// Salt is the only nullable column of this entity and CreateAccount does not set it, so a
        /// newly created account has no salt value until one is assigned.
        /// </summary>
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
                this.ReportPropertyChanging("Salt");
                this._Salt = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Salt");
            }
        }

        #endregion

    }
}
