// Stand-in for UnityEngine.UI's Selectable, Button and Slider: nothing adds click or change listeners here, so
// Button.OnPointerClick does nothing more; Slider clamps its value.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour { }

    public class Button : Selectable, IPointerClickHandler
    {
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;

        public virtual float value { get => m_Value; set => m_Value = Mathf.Clamp(value, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue)); }
    }
}
