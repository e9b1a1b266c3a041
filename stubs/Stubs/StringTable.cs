// Stands in for the program's hidden string table, which is not decoded: each id gives a marker naming it,
// never the text.
namespace DialerSupport;

public static class StringTable
{
    public static string Get(int id) => "[" + id + "]";
}
