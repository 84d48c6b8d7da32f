// Stand-in for DOTween (DG.Tweening): only imported by src; an assembly only shows a namespace that holds a type, hence the one internal marker type.
namespace DG.Tweening
{
    internal static class Imported
    {
    }
}
