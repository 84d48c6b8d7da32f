// Stand-in for I2 Localization (I2.Loc): only imported by src; an assembly only shows a namespace that holds a type, hence the one internal marker type.
namespace I2.Loc
{
    internal static class Imported
    {
    }
}
