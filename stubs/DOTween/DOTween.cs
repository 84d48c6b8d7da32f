// Stand-in for DOTween (DG.Tweening): only imported by src, so an empty namespace.
namespace DG.Tweening
{
}
