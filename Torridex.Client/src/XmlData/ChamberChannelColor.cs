using System.Xml.Serialization;

namespace XmlData
{
   [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
   [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
   [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
   [System.SerializableAttribute()]
   [System.Diagnostics.DebuggerStepThroughAttribute()]
   [System.ComponentModel.DesignerCategoryAttribute("code")]
   public class ChamberChannelColor {
       
       private ChamberChannelColorColor[] itemsField;
       
       [System.Xml.Serialization.XmlElementAttribute("Color", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
       public ChamberChannelColorColor[] Items {
           get {
               return this.itemsField;
           }
           set {
               this.itemsField = value;
           }
       }
   }
   
   [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
   [System.SerializableAttribute()]
   [System.Diagnostics.DebuggerStepThroughAttribute()]
   [System.ComponentModel.DesignerCategoryAttribute("code")]
   [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
   public class ChamberChannelColorColor {
       
       private string color1Field;
       
       private string color2Field;
       
       [System.Xml.Serialization.XmlAttributeAttribute()]
       public string Color1 {
           get {
               return this.color1Field;
           }
           set {
               this.color1Field = value;
           }
       }
       
       [System.Xml.Serialization.XmlAttributeAttribute()]
       public string Color2 {
           get {
               return this.color2Field;
           }
           set {
               this.color2Field = value;
           }
       }
   }
}
