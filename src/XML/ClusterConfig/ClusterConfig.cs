using System.Xml.Serialization;

namespace CoreUtil.XML.ClusterConfig {
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
	public class ClusterConfig {
		
		private string serverAccessCodeField;
		
		private string serverAddressField;
		
		private string serverIndexField;
		
		private string serverNameField;
		
		private string contactEmailField;
		
		private string serverDescriptionField;
		
		private string clusterIdField;
		
		private string loginServerAddressField;
		
		private string logPathField;
		
		private string logLevelField;
		
		private string objectThreadsField;
		
		private string allowedCharacterSlotsField;
		
		private string accessRestrictionField;
		
		private string productLevelRestrictionField;
		
		private string serverListVisibilityField;
		
		private string whitelistRequiredField;
		
		private string backupFrequencyField;
		
		private string dataDirectoryField;
		
		private string modDirectoryField;
		
		private string statsEnabledField;
		
		private string authenticationEnabledField;
		
		private string editModeField;
		
		private string luaEventTrackingLocalRedisField;
		
		private string messageLogEnabledField;
		
		private string cameraModeField;
		
		private ClusterConfigPerformance[] performanceField;
		
		private ClusterConfigNetworkSettings[] networkSettingsField;
		
		private ClusterConfigClientFloodProtection[] clientFloodProtectionField;
		
		private ClusterConfigHackProtection[] hackProtectionField;
		
		private ClusterConfigStartingRegionAddress[] startingRegionAddressField;
		
		private ClusterConfigStartingTemplate[] startingTemplateField;
		
		private ClusterConfigAutoRestart[] autoRestartField;
		
		private ClusterConfigMod[] modField;
		
		private ClusterConfigInGameShop[] inGameShopField;
		
		private ClusterConfigCharacterTransfer[] characterTransferField;
		
		private ClusterConfigRegion[] regionField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ServerAccessCode {
			get {
				return this.serverAccessCodeField;
			}
			set {
				this.serverAccessCodeField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ServerAddress {
			get {
				return this.serverAddressField;
			}
			set {
				this.serverAddressField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ServerIndex {
			get {
				return this.serverIndexField;
			}
			set {
				this.serverIndexField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ServerName {
			get {
				return this.serverNameField;
			}
			set {
				this.serverNameField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ContactEmail {
			get {
				return this.contactEmailField;
			}
			set {
				this.contactEmailField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ServerDescription {
			get {
				return this.serverDescriptionField;
			}
			set {
				this.serverDescriptionField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ClusterId {
			get {
				return this.clusterIdField;
			}
			set {
				this.clusterIdField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string LoginServerAddress {
			get {
				return this.loginServerAddressField;
			}
			set {
				this.loginServerAddressField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string LogPath {
			get {
				return this.logPathField;
			}
			set {
				this.logPathField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string LogLevel {
			get {
				return this.logLevelField;
			}
			set {
				this.logLevelField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ObjectThreads {
			get {
				return this.objectThreadsField;
			}
			set {
				this.objectThreadsField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string AllowedCharacterSlots {
			get {
				return this.allowedCharacterSlotsField;
			}
			set {
				this.allowedCharacterSlotsField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string AccessRestriction {
			get {
				return this.accessRestrictionField;
			}
			set {
				this.accessRestrictionField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ProductLevelRestriction {
			get {
				return this.productLevelRestrictionField;
			}
			set {
				this.productLevelRestrictionField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ServerListVisibility {
			get {
				return this.serverListVisibilityField;
			}
			set {
				this.serverListVisibilityField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string WhitelistRequired {
			get {
				return this.whitelistRequiredField;
			}
			set {
				this.whitelistRequiredField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string BackupFrequency {
			get {
				return this.backupFrequencyField;
			}
			set {
				this.backupFrequencyField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string DataDirectory {
			get {
				return this.dataDirectoryField;
			}
			set {
				this.dataDirectoryField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ModDirectory {
			get {
				return this.modDirectoryField;
			}
			set {
				this.modDirectoryField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string StatsEnabled {
			get {
				return this.statsEnabledField;
			}
			set {
				this.statsEnabledField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string AuthenticationEnabled {
			get {
				return this.authenticationEnabledField;
			}
			set {
				this.authenticationEnabledField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string EditMode {
			get {
				return this.editModeField;
			}
			set {
				this.editModeField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string LuaEventTrackingLocalRedis {
			get {
				return this.luaEventTrackingLocalRedisField;
			}
			set {
				this.luaEventTrackingLocalRedisField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string MessageLogEnabled {
			get {
				return this.messageLogEnabledField;
			}
			set {
				this.messageLogEnabledField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string CameraMode {
			get {
				return this.cameraModeField;
			}
			set {
				this.cameraModeField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("Performance", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public ClusterConfigPerformance[] Performance {
			get {
				return this.performanceField;
			}
			set {
				this.performanceField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("NetworkSettings", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public ClusterConfigNetworkSettings[] NetworkSettings {
			get {
				return this.networkSettingsField;
			}
			set {
				this.networkSettingsField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("ClientFloodProtection", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public ClusterConfigClientFloodProtection[] ClientFloodProtection {
			get {
				return this.clientFloodProtectionField;
			}
			set {
				this.clientFloodProtectionField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("HackProtection", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public ClusterConfigHackProtection[] HackProtection {
			get {
				return this.hackProtectionField;
			}
			set {
				this.hackProtectionField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("StartingRegionAddress", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
		public ClusterConfigStartingRegionAddress[] StartingRegionAddress {
			get {
				return this.startingRegionAddressField;
			}
			set {
				this.startingRegionAddressField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("StartingTemplate", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
		public ClusterConfigStartingTemplate[] StartingTemplate {
			get {
				return this.startingTemplateField;
			}
			set {
				this.startingTemplateField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("AutoRestart", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
		public ClusterConfigAutoRestart[] AutoRestart {
			get {
				return this.autoRestartField;
			}
			set {
				this.autoRestartField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("Mod", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public ClusterConfigMod[] Mod {
			get {
				return this.modField;
			}
			set {
				this.modField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("InGameShop", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public ClusterConfigInGameShop[] InGameShop {
			get {
				return this.inGameShopField;
			}
			set {
				this.inGameShopField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("CharacterTransfer", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public ClusterConfigCharacterTransfer[] CharacterTransfer {
			get {
				return this.characterTransferField;
			}
			set {
				this.characterTransferField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("Region", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public ClusterConfigRegion[] Region {
			get {
				return this.regionField;
			}
			set {
				this.regionField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class ClusterConfigNetworkSettings {
		
		private string sendingQueueSizeField;
		
		private string sendTimeOutField;
		
		private string sendBufferSizeField;
		
		private string connectionTimeOutField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string SendingQueueSize {
			get {
				return this.sendingQueueSizeField;
			}
			set {
				this.sendingQueueSizeField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string SendTimeOut {
			get {
				return this.sendTimeOutField;
			}
			set {
				this.sendTimeOutField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string SendBufferSize {
			get {
				return this.sendBufferSizeField;
			}
			set {
				this.sendBufferSizeField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ConnectionTimeOut {
			get {
				return this.connectionTimeOutField;
			}
			set {
				this.connectionTimeOutField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class ClusterConfigInGameShop {
		
		private string enabledField;
		
		private string commerceServerURLField;
		
		private string commerceServerKeyField;
		
		private string frontEndURLField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string Enabled {
			get {
				return this.enabledField;
			}
			set {
				this.enabledField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string CommerceServerURL {
			get {
				return this.commerceServerURLField;
			}
			set {
				this.commerceServerURLField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string CommerceServerKey {
			get {
				return this.commerceServerKeyField;
			}
			set {
				this.commerceServerKeyField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string FrontEndURL {
			get {
				return this.frontEndURLField;
			}
			set {
				this.frontEndURLField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class ClusterConfigCharacterTransfer {
		
		private string enabledField;
		
		private string postgresConnectionStringField;
		
		private string sSLField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string Enabled {
			get {
				return this.enabledField;
			}
			set {
				this.enabledField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string PostgresConnectionString {
			get {
				return this.postgresConnectionStringField;
			}
			set {
				this.postgresConnectionStringField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string SSL {
			get {
				return this.sSLField;
			}
			set {
				this.sSLField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class ClusterConfigRegion {
		
		private string mapSeedField;
		
		private string mapSizeField;
		
		private string mapHeightField;
		
		private string mapPresetField;
		
		private string serverIndexField;
		
		private string addressField;
		
		private string worldNameField;
		
		private string maxUsersField;
		
		private string requiredField;
		
		private string objectThreadsField;
		
		private string subregionField;
		
		private string srverIndexField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string MapSeed {
			get {
				return this.mapSeedField;
			}
			set {
				this.mapSeedField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string MapSize {
			get {
				return this.mapSizeField;
			}
			set {
				this.mapSizeField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string MapHeight {
			get {
				return this.mapHeightField;
			}
			set {
				this.mapHeightField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string MapPreset {
			get {
				return this.mapPresetField;
			}
			set {
				this.mapPresetField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string ServerIndex {
			get {
				return this.serverIndexField;
			}
			set {
				this.serverIndexField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Address {
			get {
				return this.addressField;
			}
			set {
				this.addressField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string WorldName {
			get {
				return this.worldNameField;
			}
			set {
				this.worldNameField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string MaxUsers {
			get {
				return this.maxUsersField;
			}
			set {
				this.maxUsersField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Required {
			get {
				return this.requiredField;
			}
			set {
				this.requiredField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string ObjectThreads {
			get {
				return this.objectThreadsField;
			}
			set {
				this.objectThreadsField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Subregion {
			get {
				return this.subregionField;
			}
			set {
				this.subregionField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string SrverIndex {
			get {
				return this.srverIndexField;
			}
			set {
				this.srverIndexField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class ClusterConfigPerformance {
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class ClusterConfigClientFloodProtection {
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class ClusterConfigHackProtection {
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class ClusterConfigStartingRegionAddress {
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class ClusterConfigStartingTemplate {
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class ClusterConfigAutoRestart {
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class ClusterConfigMod {
	}
}
