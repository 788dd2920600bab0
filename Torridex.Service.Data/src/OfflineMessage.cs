namespace Torridex.Service.Data {
    using System;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// A message kept for an account that was offline: who sent it, when, and its content bytes.
    /// </summary>
    [Serializable()]
    [DataContract(IsReference=true)]
    [EdmEntityTypeAttribute(NamespaceName="Torridex.Database", Name="OfflineMessage")]
    public class OfflineMessage : EntityObject {
        /// <summary>
        /// Create a new OfflineMessage object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="accountID">Initial value of the AccountID property.</param>
        /// <param name="senderID">Initial value of the SenderID property.</param>
        /// <param name="time">Initial value of the Time property.</param>
        /// <param name="content">Initial value of the Content property.</param>
        public static OfflineMessage CreateOfflineMessage(int id, int accountID, int senderID, global::System.DateTime time, byte[] content) {
            // Every member is required.
            OfflineMessage offlineMessage = new OfflineMessage();
            offlineMessage.ID = id;
            offlineMessage.AccountID = accountID;
            offlineMessage.SenderID = senderID;
            offlineMessage.Time = time;
            offlineMessage.Content = content;
            return offlineMessage;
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
    
        private int _SenderID;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int SenderID {
            get {
                return _SenderID;
            }
            set {
                this.ReportPropertyChanging("SenderID");
                this._SenderID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SenderID");
            }
        }
    
        private global::System.DateTime _Time;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime Time {
            get {
                return _Time;
            }
            set {
                this.ReportPropertyChanging("Time");
                this._Time = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Time");
            }
        }
    
        private byte[] _Content;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public byte[] Content {
            get {
                return StructuralObject.GetValidValue(_Content);
            }
            set {
                // Passing false makes SetValidValue throw a ConstraintException on null.
                this.ReportPropertyChanging("Content");
                this._Content = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Content");
            }
        }

        #endregion

    }
}
