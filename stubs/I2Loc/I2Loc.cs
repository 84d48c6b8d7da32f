// Stand-in for I2 Localization (I2.Loc): only imported by src, so an empty namespace.
namespace I2.Loc
{
}
