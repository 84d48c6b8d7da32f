// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions.SoftMaskScript): a plain component holding the masked graphics in target.
namespace UnityEngine.UI.Extensions
{
    public class SoftMaskScript : MonoBehaviour
    {
        public Graphic[] target;
    }
}
