/*
 * Two enumerations: resource display kinds with explicit values 0 through 0x0b, and a choice
 * between two Excel workbook formats.
 */
namespace BraveNor.Utilities
{
    public enum ResourceDisplaytype
    {
        Generic = 0x00000000,
        Domain = 0x00000001,
        Server = 0x00000002,
        Share = 0x00000003,
        File = 0x00000004,
        Group = 0x00000005,
        Network = 0x00000006,
        Root = 0x00000007,
        Shareadmin = 0x00000008,
        Directory = 0x00000009,
        Tree = 0x0000000a,
        Ndscontainer = 0x0000000b

    }

    public enum ExcelWorkbookFormat
    {
        Excel2007,
        Excel97_2003
    }
}
