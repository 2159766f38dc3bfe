using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/ProductConfig.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://tempuri.org/ProductConfig.xsd", IsNullable=false)]
public class ProductSetup {
	
	private ProductType[] productField;
	
	[System.Xml.Serialization.XmlElementAttribute("Product")]
	public ProductType[] Product {
		get {
			return this.productField;
		}
		set {
			this.productField = value;
		}
	}
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/ProductConfig.xsd")]
public class ProductType {
	
	private string productNameField;
	
	private ConfigurationType[] configurationField;
	
	public string ProductName {
		get {
			return this.productNameField;
		}
		set {
			this.productNameField = value;
		}
	}
	
	[System.Xml.Serialization.XmlElementAttribute("Configuration")]
	public ConfigurationType[] Configuration {
		get {
			return this.configurationField;
		}
		set {
			this.configurationField = value;
		}
	}
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/ProductConfig.xsd")]
public class ConfigurationType {
	
	private string nameField;
	
	private EngineType engineField;
	
	private string stationConfigNameField;
	
	private string technologyField;
	
	private GVType[] technologySpecificGVField;
	
	private string customConfigurationStringField;
	
	public string Name {
		get {
			return this.nameField;
		}
		set {
			this.nameField = value;
		}
	}
	
	public EngineType Engine {
		get {
			return this.engineField;
		}
		set {
			this.engineField = value;
		}
	}
	
	public string StationConfigName {
		get {
			return this.stationConfigNameField;
		}
		set {
			this.stationConfigNameField = value;
		}
	}
	
	public string Technology {
		get {
			return this.technologyField;
		}
		set {
			this.technologyField = value;
		}
	}
	
	[System.Xml.Serialization.XmlArrayItemAttribute("GV", IsNullable=false)]
	public GVType[] TechnologySpecificGV {
		get {
			return this.technologySpecificGVField;
		}
		set {
			this.technologySpecificGVField = value;
		}
	}
	
	public string CustomConfigurationString {
		get {
			return this.customConfigurationStringField;
		}
		set {
			this.customConfigurationStringField = value;
		}
	}
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/ProductConfig.xsd")]
public class EngineType {
	
	private string engineNameField;
	
	private string testPlanFilePathField;
	
	private int testTimeoutSecondsField;
	
	private int testTimeoutSecondsOffsetField;
	
	public string EngineName {
		get {
			return this.engineNameField;
		}
		set {
			this.engineNameField = value;
		}
	}
	
	public string TestPlanFilePath {
		get {
			return this.testPlanFilePathField;
		}
		set {
			this.testPlanFilePathField = value;
		}
	}
	
	public int TestTimeoutSeconds {
		get {
			return this.testTimeoutSecondsField;
		}
		set {
			this.testTimeoutSecondsField = value;
		}
	}
	
	public int TestTimeoutSecondsOffset {
		get {
			return this.testTimeoutSecondsOffsetField;
		}
		set {
			this.testTimeoutSecondsOffsetField = value;
		}
	}
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/ProductConfig.xsd")]
public class GVType {
	
	private string nameField;
	
	private string valueField;
	
	public string Name {
		get {
			return this.nameField;
		}
		set {
			this.nameField = value;
		}
	}
	
	public string Value {
		get {
			return this.valueField;
		}
		set {
			this.valueField = value;
		}
	}
}
