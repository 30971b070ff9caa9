// Stands in for the Unity engine: UnityEngine.EventSystems.UIBehaviour, the UI components' base with overridable lifecycle methods.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected UIBehaviour()
		{
		}

		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }

		/// <summary>True while the component is enabled on an active object.</summary>
		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}
}
