/*
 * Maps one row of account details as a change-tracked Entity Framework entity keyed by ID. Only ID
 * and PortraitUpdateTime are non-nullable, so CreateAccountDetail takes just those two, and the
 * location, text and portrait fields all start null. Each setter reports the change to the context
 * before and after writing its field. The string and byte array columns pass true to
 * SetValidValue, so they accept null.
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
    [EdmEntityTypeAttribute(NamespaceName="Torridex.Database", Name="AccountDetail")]
    public class AccountDetail : EntityObject {
        /// <summary>
        /// Create a new AccountDetail object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="portraitUpdateTime">Initial value of the PortraitUpdateTime property.</param>
        public static AccountDetail CreateAccountDetail(int id, global::System.DateTime portraitUpdateTime) {
            // PortraitUpdateTime is required even when there is no portrait yet, because the
            // column is non-nullable. DateTime is a value type, so without this assignment the
            // field would hold default(DateTime) rather than null.
            AccountDetail accountDetail = new AccountDetail();
            accountDetail.ID = id;
            accountDetail.PortraitUpdateTime = portraitUpdateTime;
            return accountDetail;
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
                // As the key, ID raises notifications only when the value actually changes, so
                // writing the same number twice has no effect on the tracker.
                if (_ID != value) {
                    this.ReportPropertyChanging("ID");
                    this._ID = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ID");
                }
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
                // The true flag tells SetValidValue that this column accepts null. Clearing
                // CountryRegion with null is therefore a valid write, and it is still reported as
                // a change.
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
    
        private string _QQ;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string QQ {
            get {
                return _QQ;
            }
            set {
                // QQ is stored as a nullable string with no format check, so any text or null is
                // accepted as given.
                this.ReportPropertyChanging("QQ");
                this._QQ = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("QQ");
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
                // Portrait, PortraitData and PortraitUpdateTime are separate columns, and setting
                // one does not change the others. Code that changes the portrait has to update the
                // timestamp itself if it relies on it.
                this.ReportPropertyChanging("Portrait");
                this._Portrait = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Portrait");
            }
        }
    
        private global::System.DateTime _PortraitUpdateTime;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime PortraitUpdateTime {
            get {
                return _PortraitUpdateTime;
            }
            set {
                this.ReportPropertyChanging("PortraitUpdateTime");
                // DateTime is a non-nullable value type, so no null check applies here, and every
                // write is reported, even one of the same instant.
                this._PortraitUpdateTime = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("PortraitUpdateTime");
            }
        }
    
        private byte[] _PortraitData;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public byte[] PortraitData {
            get {
                // The getter returns the stored array through GetValidValue instead of returning
                // the field directly, the binary counterpart of the setter's SetValidValue call.
                return StructuralObject.GetValidValue(_PortraitData);
            }
            set {
                this.ReportPropertyChanging("PortraitData");
                // PortraitData accepts null, so a detail row can exist with no image bytes at all.
                this._PortraitData = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("PortraitData");
            }
        }
    
        private global::System.Nullable<long> _Avatar;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<long> Avatar {
            get {
                return _Avatar;
            }
            set {
                this.ReportPropertyChanging("Avatar");
                // Avatar is a nullable long, and this setter changes only this column, not
                // Portrait or PortraitData.
                this._Avatar = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Avatar");
            }
        }

        #endregion

    }
}
