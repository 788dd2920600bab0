/*
 * Maps one chamber row as a change-tracked Entity Framework entity keyed by an integer ID. Apart
 * from ID, only Recommended is non-nullable, so CreateChamber requires both, while Name, Comment
 * and the three category slots start null. Each setter reports to the owning context before and
 * after writing its field, and only the ID setter first checks whether the value changed.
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
    [EdmEntityTypeAttribute(NamespaceName="Torridex.Database", Name="Chamber")]
    public class Chamber : EntityObject {
        /// <summary>
        /// Create a new Chamber object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="recommended">Initial value of the Recommended property.</param>
        public static Chamber CreateChamber(int id, bool recommended) {
            // Recommended is taken here because its column cannot be null. Passing false gives the
            // same state as leaving the field at its default.
            Chamber chamber = new Chamber();
            chamber.ID = id;
            chamber.Recommended = recommended;
            return chamber;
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
                // The key setter ignores an equal ID, so a write that changes nothing reports no
                // change.
                if (_ID != value) {
                    this.ReportPropertyChanging("ID");
                    this._ID = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ID");
                }
            }
        }
    
        private string _Name;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Name {
            get {
                return _Name;
            }
            set {
                this.ReportPropertyChanging("Name");
                // Name is nullable on this entity, unlike Account.Name, so a chamber can exist
                // without a name.
                this._Name = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Name");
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
    
        private bool _Recommended;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Recommended {
            get {
                return _Recommended;
            }
            set {
                // Recommended reports a change on every write, even when it sets true over true.
                this.ReportPropertyChanging("Recommended");
                this._Recommended = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Recommended");
            }
        }
    
        /// <summary>
        /// Category0, Category1 and Category2 are three separate nullable ints rather than a
        /// collection. Each one is set and reported on its own, and null means that slot holds no
        /// value.
        /// </summary>
        private Nullable<int> _Category0;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> Category0 {
            get {
                return _Category0;
            }
            set {
                this.ReportPropertyChanging("Category0");
                // Any int or null is accepted here, and no range check is applied.
                this._Category0 = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Category0");
            }
        }
    
        private Nullable<int> _Category1;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> Category1 {
            get {
                return _Category1;
            }
            set {
                this.ReportPropertyChanging("Category1");
                this._Category1 = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Category1");
            }
        }
    
        private Nullable<int> _Category2;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> Category2 {
            get {
                return _Category2;
            }
            set {
                this.ReportPropertyChanging("Category2");
                // Writing Category2 does not affect Category0 or Category1, so keeping the slots
                // consistent, if that matters, is up to the caller.
                this._Category2 = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Category2");
            }
        }

        #endregion

    }
}
