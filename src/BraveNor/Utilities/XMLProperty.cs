/*
 * Plain property classes that XmlSerializer maps to and from XML, with each attribute fixing the
 * element name that is read or written. They nest into one tree rooted at XMLDataSet, which holds
 * input parameters, root attributes and elements, data sources, data tables and relations.
 * XMLDataSource lists inputs and outputs, and XMLDataTable lists properties and conversion rules;
 * those rules list unit and name conversions with their conditions. XMLWeightedAvgCalcTemplate
 * starts a separate tree of sample categories and elements. No type has a constructor or logic, so
 * on a newly constructed instance every list is null and every bool is false.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BraveNor.Utilities
{
    /// <summary>
    /// XmlRoot names the element only when this type is the document root; nested in XMLDataTable,
    /// the name comes from the XmlArrayItem on Properties.
    /// </summary>
    [XmlRoot("Property")]
    public class XMLProperty
    {
        [XmlElement("DisplayName")]
        public string DisplayName { get; set; }
        [XmlElement("FieldName")]
        public string FieldName { get; set; }
        [XmlElement("FieldDataType")]
        public string FieldDataType { get; set; }
        /// <summary>
        /// Both booleans are parsed with XML Schema rules, so the text must be true, false, 1 or 0;
        /// a missing element leaves false.
        /// </summary>
        [XmlElement("Display")]
        public bool Display { get; set; }
        [XmlElement("IsAttribute")]
        public bool IsAttribute { get; set; }
    }

    /// <summary>
    /// A DataTable element pairs a class name and display name with its property list and its
    /// conversion rules.
    /// </summary>
    [XmlRoot("DataTable")]
    public class XMLDataTable
    {
        [XmlElement("ClassName")]
        public string ClassName { get; set; }

        [XmlElement("DisplayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Written as a Properties wrapper that holds one Property element per item.
        /// </summary>
        [XmlArray("Properties"), XmlArrayItem("Property")]
        public List<XMLProperty> Properties { get; set; }

        [XmlElement("ConversionRules")]
        public XMLConversionRules ConversionRules { get; set; }
    }

    [XmlRoot("ConversionRules")]
    public class XMLConversionRules
    {
        [XmlArray("UnitConversions"), XmlArrayItem("UnitConversion")]
        public List<XMLUnitConversion> UnitConversions { get; set; }

        [XmlArray("NameConversions"), XmlArrayItem("NameConversion")]
        public List<XMLNameConversion> NameConversions { get; set; }
    }

    [XmlRoot("Relation")]
    public class XMLRelation
    {
        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("ParentName")]
        public string ParentName { get; set; }

        /// <summary>
        /// ParentFields and ChildFields are separate lists of Field elements; nothing in these
        /// classes ties their lengths or order together.
        /// </summary>
        [XmlArray("ParentFields"), XmlArrayItem("Field")]
        public List<string> ParentFields { get; set; }

        [XmlElement("ChildName")]
        public string ChildName { get; set; }

        [XmlArray("ChildFields"), XmlArrayItem("Field")]
        public List<string> ChildFields { get; set; }
    }

    [XmlRoot("Parameter")]
    public class XMLParameter
    {
        [XmlElement("FieldName")]
        public string FieldName { get; set; }

        [XmlElement("Caption")]
        public string Caption { get; set; }

        [XmlElement("FieldDataType")]
        public string FieldDataType { get; set; }

        [XmlElement("FieldEntryType")]
        public string FieldEntryType { get; set; }

        /// <summary>
        /// Nullable, so an absent ListSource element deserializes as null rather than 0.
        /// </summary>
        [XmlElement("ListSource")]
        public int? ListSource { get; set; }

        [XmlElement("DependsOn")]
        public string DependsOn { get; set; }

        [XmlElement("Required")]
        public bool Required { get; set; }
    }

    [XmlRoot("Input")]
    public class XMLInput
    {
        [XmlElement("FieldName")]
        public string FieldName { get; set; }

        [XmlElement("ParameterName")]
        public string ParameterName { get; set; }

        [XmlElement("Required")]
        public bool Required { get; set; }

        [XmlElement("FieldDataType")]
        public string FieldDataType { get; set; }
    }

    /// <summary>
    /// The same type serves as data source outputs and as the data set's root attributes and root
    /// elements.
    /// </summary>
    [XmlRoot("Output")]
    public class XMLOutput
    {
        [XmlElement("DisplayName")]
        public string DisplayName { get; set; }
        [XmlElement("FieldName")]
        public string FieldName { get; set; }
        /// <summary>
        /// ColumnNumber is kept as text, while RowIndex is a nullable number that stays null when
        /// its element is missing.
        /// </summary>
        [XmlElement("ColumnNumber")]
        public string ColumnNumber { get; set; }
        [XmlElement("RowIndex")]
        public int? RowIndex { get; set; }
        [XmlElement("FieldDataType")]
        public string FieldDataType { get; set; }
        [XmlElement("DefaultValue")]
        public string DefaultValue { get; set; }
        /// <summary>
        /// Read from and written to a Conversion element, not an element named after
        /// XMLUnitConversion.
        /// </summary>
        [XmlElement("Conversion")]
        public XMLUnitConversion UnitConversion { get; set; }
    }

    [XmlRoot("NameConversion")]
    public class XMLNameConversion
    {
        [XmlElement("ConversionTargetField")]
        public string ConversionTargetField { get; set; }

        [XmlArray("ConversionConditions"), XmlArrayItem("ConversionCondition")]
        public List<XMLConversionCondition> ConversionConditions { get; set; }

        [XmlElement("ConversionTargetName")]
        public string ConversionTargetName { get; set; }

        [XmlElement("ConversionStrategy")]
        public string ConversionStrategy { get; set; }
    }

    /// <summary>
    /// Without XmlRoot, this type used as a document root would take its class name as the element
    /// name.
    /// </summary>
    public class XMLUnitConversion
    {
        [XmlElement("ConversionTargetUnit")]
        public string ConversionTargetUnit { get; set; }

        [XmlElement("ConversionTargetField")]
        public string ConversionTargetField { get; set; }

        /// <summary>
        /// The ConversionConditions list and the single ConversionCondition string below map to
        /// distinct element names, so both can appear in one conversion.
        /// </summary>
        [XmlArray("ConversionConditions"), XmlArrayItem("ConversionCondition")]
        public List<XMLConversionCondition> ConversionConditions { get; set; }

        [XmlElement("ConversionCondition")]
        public string ConversionCondition { get; set; }

        [XmlElement("ConversionTargetTestMethod")]
        public string ConversionTargetTestMethod { get; set; }

        [XmlElement("ConversionTargetVariant")]
        public string ConversionTargetVariant { get; set; }

        [XmlElement("ConversionTargetElementSymbol")]
        public string ConversionTargetElementSymbol { get; set; }

        [XmlElement("ConversionStrategy")]
        public string ConversionStrategy { get; set; }
    }

    /// <summary>
    /// Used in the ConversionConditions lists of both name conversions and unit conversions.
    /// </summary>
    [XmlRoot("ConversionCondition")]
    public class XMLConversionCondition
    {
        [XmlElement("ConversionConditionField")]
        public string ConversionConditionField { get; set; }

        [XmlElement("ConversionConditionValue")]
        public string ConversionConditionValue { get; set; }

        [XmlElement("ConversionConditionExpression")]
        public string ConversionConditionExpression { get; set; }
    }

    /// <summary>
    /// Each data source holds one StoreProcedure string, plus Inputs and Outputs lists of Input and
    /// Output elements.
    /// </summary>
    [XmlRoot("DataSource")]
    public class XMLDataSource
    {
        [XmlElement("DataSourceName")]
        public string DataSourceName { get; set; }
        [XmlElement("StoreProcedure")]
        public string StoreProcedure { get; set; }
        [XmlArray("Inputs"), XmlArrayItem("Input")]
        public List<XMLInput> Inputs { get; set; }
        [XmlArray("Outputs"), XmlArrayItem("Output")]
        public List<XMLOutput> Outputs { get; set; }
    }

    [XmlRoot("DataSet")]
    public class XMLDataSet
    {
        [XmlElement("OutputFileName")]
        public string OutputFileName { get; set; }
        [XmlElement("DisplayName")]
        public string DisplayName { get; set; }
        /// <summary>
        /// Encoding, ExportStrategy, ExportMode, AddDeclaration and PutInEnvelop are all free text;
        /// nothing in these classes checks their values.
        /// </summary>
        [XmlElement("Encoding")]
        public string Encoding { get; set; }
        [XmlElement("ExportStrategy")]
        public string ExportStrategy { get; set; }
        [XmlElement("ExportMode")]
        public string ExportMode { get; set; }
        [XmlElement("DateTimeFormat")]
        public string DateTimeFormat { get; set; }
        /// <summary>
        /// Both root lists wrap their items in Output elements, the same item name used by data
        /// source outputs.
        /// </summary>
        [XmlArray("RootAttributes"), XmlArrayItem("Output")]
        public List<XMLOutput> RootAttributes { get; set; }
        [XmlArray("RootElements"), XmlArrayItem("Output")]
        public List<XMLOutput> RootElements { get; set; }
        [XmlArray("InputParameters"), XmlArrayItem("Parameter")]
        public List<XMLParameter> InputParameters { get; set; }
        [XmlElement("NameSpace")]
        public string NameSpace { get; set; }
        [XmlElement("Prefix")]
        public string Prefix { get; set; }
        [XmlElement("AddDeclaration")]
        public string AddDeclaration { get; set; }
        [XmlElement("PutInEnvelop")]
        public string PutInEnvelop { get; set; }
        [XmlArray("DataSources"), XmlArrayItem("DataSource")]
        public List<XMLDataSource> DataSources { get; set; }
        /// <summary>
        /// The property DataTabels maps to the DataTables element, so the XML spelling differs from
        /// the property name.
        /// </summary>
        [XmlArray("DataTables"), XmlArrayItem("DataTable")]
        public List<XMLDataTable> DataTabels { get; set; }
        [XmlArray("Relations"), XmlArrayItem("Relation")]
        public List<XMLRelation> Relations { get; set; }
    }

    /// <summary>
    /// Separate root type; nothing in the data set tree refers to it or to its child types.
    /// </summary>
    [XmlRoot("WeightedAvgCalcTemplate")]
    public class XMLWeightedAvgCalcTemplate
    {
        [XmlElement("TemplateName")]
        public string TemplateName { get; set; }
        [XmlArray("SourceSampleCategories"), XmlArrayItem("SampleCategory")]
        public List<XMLSampleCategory> SourceSampleCategories { get; set; }
        [XmlArray("SourceElements"), XmlArrayItem("SourceElement")]
        public List<XMLSourceElement> SourceElements { get; set; }
        [XmlArray("TargetSampleCategories"), XmlArrayItem("SampleCategory")]
        public List<XMLSampleCategory> TargetSampleCategories { get; set; }
        [XmlArray("TargetElements"), XmlArrayItem("TargetElement")]
        public List<XMLTargetElement> TargetElements { get; set; }
        /// <summary>
        /// A missing IsStandardMatch element leaves false.
        /// </summary>
        [XmlElement("IsStandardMatch")]
        public bool IsStandardMatch { get; set; }
    }

    [XmlRoot("SourceElement")]
    public class XMLSourceElement
    {
        [XmlElement("ElementSymbol")]
        public string ElementSymbol { get; set; }
    }

    [XmlRoot("SampleCategory")]
    public class XMLSampleCategory
    {
        [XmlElement("CategoryName")]
        public string CategoryName { get; set; }
    }

    /// <summary>
    /// ElementSymbol mirrors the field of XMLSourceElement; Equation is stored as plain text and is
    /// not parsed here.
    /// </summary>
    [XmlRoot("TargetElement")]
    public class XMLTargetElement
    {
        [XmlElement("ElementSymbol")]
        public string ElementSymbol { get; set; }
        [XmlElement("Equation")]
        public string Equation { get; set; }
    }
}
