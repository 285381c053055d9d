// Stand-in for UnityEngine.EventSystems (UIBehaviour, PointerEventData, IPointerClickHandler): nothing raycasts
// and no pointer events are sent.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
    }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData { }
}
