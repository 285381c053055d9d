// Stand-in for UnityEngine.EventSystems (UIBehaviour, PointerEventData, IPointerClickHandler): nothing raycasts
// and no pointer events are sent.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start() { }
    }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData { }
}
