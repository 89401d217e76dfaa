namespace BraveNor.Utilities
{
    /// <summary>
    /// Hazard data of a label record: HZ1 to HZ6 are GHS pictogram numbers, 0 for none.
    /// </summary>
    public class SampleProductHazard
    {
        public string BelongsTo { get; set; }

        public string RecordID { get; set; }

        public string UNNumber { get; set; }

        public string Severity { get; set; }

        public int HZ1 { get; set; }

        public int HZ2 { get; set; }

        public int HZ3 { get; set; }

        public int HZ4 { get; set; }

        public int HZ5 { get; set; }

        public int HZ6 { get; set; }
    }
}
