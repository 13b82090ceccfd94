/*
 * XmlSerializer binding classes for that file. An AccessList root collects the Entry elements into
 * Items, and each AccessListEntry keeps its four XML attributes as raw strings, without parsing or
 * checking them.
 */
using System.Xml.Serialization;

// The AccessList.xml file that AccessListManager reads: one Entry element per user.
namespace CoreUtil.XML.AccessList {
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
	public class AccessList {
		
		/// <summary>
		/// Holds the Entry elements in document order; this class adds no sorting and no removal of
		/// duplicates.
		/// </summary>
		private AccessListEntry[] itemsField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("Entry", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public AccessListEntry[] Items {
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
	public class AccessListEntry {
		
		private string userIdField;
		
		private string nameField;
		
		/// <summary>
		/// Kept as plain text, so any conversion to a level or a flag, and any handling of unknown
		/// values, falls to the code that reads it.
		/// </summary>
		private string accessLevelField;
		
		private string regionAdminField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string UserId {
			// Each attribute in the file must match its property name exactly, including case; if
			// the attribute is missing, the property keeps its default of null.
			get {
				return this.userIdField;
			}
			set {
				this.userIdField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Name {
			get {
				return this.nameField;
			}
			set {
				this.nameField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string AccessLevel {
			get {
				return this.accessLevelField;
			}
			set {
				this.accessLevelField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string RegionAdmin {
			get {
				return this.regionAdminField;
			}
			set {
				this.regionAdminField = value;
			}
		}
	}
}
