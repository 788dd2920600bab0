/*
 * Maps one blacklist row as a change-tracked Entity Framework entity keyed by ID, holding two
 * required integers, ChamberID and AccountID. These are plain scalar columns with no navigation
 * properties, so nothing in this class checks that they refer to existing rows or that a pair
 * appears only once.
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
    [EdmEntityTypeAttribute(NamespaceName="Torridex.Database", Name="ChamberBlacklist")]
    public class ChamberBlacklist : EntityObject {
        /// <summary>
        /// Create a new ChamberBlacklist object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="chamberID">Initial value of the ChamberID property.</param>
        /// <param name="accountID">Initial value of the AccountID property.</param>
        public static ChamberBlacklist CreateChamberBlacklist(int id, int chamberID, int accountID) {
            // All three columns are non-nullable, so the factory takes every value. Any column not
            // set here would keep the int default of 0.
            ChamberBlacklist chamberBlacklist = new ChamberBlacklist();
            chamberBlacklist.ID = id;
            chamberBlacklist.ChamberID = chamberID;
            chamberBlacklist.AccountID = accountID;
            return chamberBlacklist;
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
                // Only the key setter skips equal values, while ChamberID and AccountID below
                // report on every write.
                if (_ID != value) {
                    this.ReportPropertyChanging("ID");
                    this._ID = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ID");
                }
            }
        }
    
        private int _ChamberID;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int ChamberID {
            get {
                return _ChamberID;
            }
            set {
                // ID alone is the key, so changing ChamberID on a tracked entry is an ordinary
                // property edit rather than a key change.
                this.ReportPropertyChanging("ChamberID");
                this._ChamberID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ChamberID");
            }
        }
    
        private int _AccountID;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int AccountID {
            get {
                return _AccountID;
            }
            set {
                // AccountID accepts any int, including 0 or a negative value, without validation.
                this.ReportPropertyChanging("AccountID");
                this._AccountID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("AccountID");
            }
        }

        #endregion

    }
}
