namespace BraveNor.Utilities.Profiler
{
    /// <summary>
    /// The kind of change a ProfileChangedArgs or ProfileChangingArgs describes.
    /// </summary>
    public enum ProfileChangeType
    {
        SetValue,
        RemoveEntry,
        RemoveSection
    }
}
