namespace Torridex.Service.Data {
    using System;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// 图厅元素: one picture frame of a channel's gallery. Number is its place (1 to 25) in the
    /// channel; SeqNumber numbers it across all chambers and SeqName names its picture file.
    /// </summary>
    [Serializable()]
    [DataContract(IsReference=true)]
    [EdmEntityTypeAttribute(NamespaceName="Torridex.Database", Name="SpecialGallery")]
    public partial class SpecialGallery : EntityObject {
        /// <summary>
        /// Create a new SpecialGallery object.
        /// </summary>
        /// <param name="seqNumber">Initial value of the SeqNumber property.</param>
        /// <param name="number">Initial value of the Number property.</param>
        /// <param name="gallerySceneId">Initial value of the GallerySceneId property.</param>
        /// <param name="overlapTime">Initial value of the OverlapTime property.</param>
        public static SpecialGallery CreateSpecialGallery(int seqNumber, int number, int gallerySceneId, int overlapTime) {
            // Title, Description, SeqName and Updated have no parameter and start as null.
            SpecialGallery specialGallery = new SpecialGallery();
            specialGallery.SeqNumber = seqNumber;
            specialGallery.Number = number;
            specialGallery.GallerySceneId = gallerySceneId;
            specialGallery.OverlapTime = overlapTime;
            return specialGallery;
        }
    
        #region 基元属性

        private int _SeqNumber;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int SeqNumber {
            get {
                return _SeqNumber;
            }
            set {
                if (_SeqNumber != value) {
                    this.ReportPropertyChanging("SeqNumber");
                    this._SeqNumber = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("SeqNumber");
                }
            }
        }
    
        private int _Number;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int Number {
            get {
                return _Number;
            }
            set {
                this.ReportPropertyChanging("Number");
                this._Number = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Number");
            }
        }
    
        private int _GallerySceneId;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int GallerySceneId {
            get {
                return _GallerySceneId;
            }
            set {
                // The ID of the GallerySceneAsset (picture frame of the scene) that shows this element.
                this.ReportPropertyChanging("GallerySceneId");
                this._GallerySceneId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("GallerySceneId");
            }
        }
    
        private string _SeqName;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string SeqName {
            get {
                return _SeqName;
            }
            set {
                this.ReportPropertyChanging("SeqName");
                this._SeqName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("SeqName");
            }
        }
    
        private string _Title;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Title {
            get {
                return _Title;
            }
            set {
                this.ReportPropertyChanging("Title");
                this._Title = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Title");
            }
        }
    
        private string _Description;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Description {
            get {
                return _Description;
            }
            set {
                this.ReportPropertyChanging("Description");
                this._Description = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Description");
            }
        }
    
        private string _Updated;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Updated {
            get {
                return _Updated;
            }
            set {
                // Kept as the text the server sends; "2048-01-01 00:00:00.000" means no picture.
                this.ReportPropertyChanging("Updated");
                this._Updated = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Updated");
            }
        }
    
        private int _OverlapTime;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int OverlapTime {
            get {
                return _OverlapTime;
            }
            set {
                // Milliseconds the pointer rests on the frame before its overlay opens.
                this.ReportPropertyChanging("OverlapTime");
                this._OverlapTime = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("OverlapTime");
            }
        }

        #endregion

        /// <summary>
        /// Focus and HasImage are not mapped to the model. They travel in the data contract, and the
        /// client fills them when it builds the gallery elements of a channel.
        /// </summary>
        private Float3 _focus;
        [DataMemberAttribute()]
        public Float3 Focus {
            get {
                return _focus;
            }
            set {
                _focus = value;
            }
        }

        private bool _hasImage;
        [DataMemberAttribute()]
        public bool HasImage {
            get {
                return _hasImage;
            }
            set {
                _hasImage = value;
            }
        }

    }
}
