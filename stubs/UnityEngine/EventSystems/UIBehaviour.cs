// Stand-in for the engine's UnityEngine.EventSystems.UIBehaviour: the base of every UI component, with the
// overridable messages the UI classes and the game's subclasses use.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnDidApplyAnimationProperties() { }
        protected virtual void OnCanvasHierarchyChanged() { }

        /// <summary>True while the component is enabled on an object that is active in the hierarchy.</summary>
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
