/* Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems): UIBehaviour, Graphic (color,
   raycastTarget, rectTransform; needs a RectTransform), MaskableGraphic, Image (sprite) and Selectable. */
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        bool m_RaycastTarget = true;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class Selectable : UIBehaviour { }
}
