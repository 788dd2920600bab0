namespace Torridex.Service.Data {
    using System;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// A contact link of an account: AccountID lists ContactID in its contact list, under
    /// GroupName and with its own Comment (the nullable members of the Contact view).
    /// </summary>
    [Serializable()]
    [DataContract(IsReference=true)]
    [EdmEntityTypeAttribute(NamespaceName="Torridex.Database", Name="Relation")]
    public class Relation : EntityObject {
        /// <summary>
        /// Create a new Relation object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="accountID">Initial value of the AccountID property.</param>
        /// <param name="contactID">Initial value of the ContactID property.</param>
        public static Relation CreateRelation(int id, int accountID, int contactID) {
            // GroupName and Comment have no parameter and start as null.
            Relation relation = new Relation();
            relation.ID = id;
            relation.AccountID = accountID;
            relation.ContactID = contactID;
            return relation;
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
                if (_ID != value) {
                    this.ReportPropertyChanging("ID");
                    this._ID = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ID");
                }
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
                this.ReportPropertyChanging("AccountID");
                this._AccountID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("AccountID");
            }
        }
    
        private int _ContactID;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int ContactID {
            get {
                return _ContactID;
            }
            set {
                this.ReportPropertyChanging("ContactID");
                this._ContactID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ContactID");
            }
        }
    
        private string _GroupName;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string GroupName {
            get {
                return _GroupName;
            }
            set {
                this.ReportPropertyChanging("GroupName");
                this._GroupName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("GroupName");
            }
        }
    
        private string _Comment;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Comment {
            get {
                return _Comment;
            }
            set {
                this.ReportPropertyChanging("Comment");
                this._Comment = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Comment");
            }
        }

        #endregion

    }
}
