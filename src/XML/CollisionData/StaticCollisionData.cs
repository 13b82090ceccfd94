/*
 * XmlSerializer binding classes for that file. StaticCollisionData collects the Node elements into
 * Items, and each StaticCollisionDataNode holds its two corners as four unparsed strings.
 */
using System.Xml.Serialization;

// Static collision data that CollisionPathMap.LoadStaticCollisionData reads: one Node element per
// rectangle, its corners (x1, y1) and (x2, y2) in world X and Z.
namespace ShardsXML.CollisionData {
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
	public class StaticCollisionData {
		
		/// <summary>
		/// Holds the nodes in document order; this class does not merge overlapping rectangles or
		/// drop repeated ones.
		/// </summary>
		private StaticCollisionDataNode[] itemsField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("Node", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public StaticCollisionDataNode[] Items {
			get {
				return this.itemsField;
			}
			set {
				this.itemsField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class StaticCollisionDataNode {
		
		/// <summary>
		/// Coordinates stay strings, so the number format and parsing are left to the reader, and
		/// nothing here requires x1 to be less than x2.
		/// </summary>
		private string x1Field;
		
		private string x2Field;
		
		private string y1Field;
		
		private string y2Field;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string x1 {
			// The attribute names are lower case and must match exactly; if an attribute is
			// missing, the property stays null.
			get {
				return this.x1Field;
			}
			set {
				this.x1Field = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string x2 {
			get {
				return this.x2Field;
			}
			set {
				this.x2Field = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string y1 {
			get {
				return this.y1Field;
			}
			set {
				this.y1Field = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string y2 {
			get {
				return this.y2Field;
			}
			set {
				this.y2Field = value;
			}
		}
	}
}
