/// <summary>
/// Holds sound ids as integer constants; BUY, 0, is the only one.
/// </summary>
public static class SoundsEnum
{
    public const int BUY = 0;
}
