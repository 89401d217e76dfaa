namespace BraveNor.Utilities
{
    /// <summary>
    /// One tag value of a label record: the template's #Tag is replaced with Value.
    /// </summary>
    public class ObjectTagValue
    {
        public string BelongsTo { get; set; }

        public string RecordID { get; set; }

        public string UniqueRecordID { get; set; }

        public string Tag { get; set; }

        public string Value { get; set; }
    }
}
