// Stands in for the WinSCP .NET assembly: the options of a transfer.
namespace WinSCP
{
    public enum TransferMode
    {
        Binary
    }

    public class TransferOptions
    {
        public TransferMode TransferMode { get; set; }
    }
}
