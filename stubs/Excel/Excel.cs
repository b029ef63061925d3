// Stand-in for Excel's interop assembly, Microsoft.Office.Interop.Excel: Excel is the host that loads
// ixdevan.dll and hands in the macro's sheet; it is not on this machine and its package is not served.
// Only the members that the library calls: a sheet's Cells, set by [linha, coluna].
namespace Microsoft.Office.Interop.Excel
{
    public interface Worksheet
    {
        Range Cells { get; }
    }

    public interface Range
    {
        object this[object linha, object coluna] { get; set; }
    }
}
