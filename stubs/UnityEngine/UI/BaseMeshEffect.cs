// Stands in for the Unity engine: UnityEngine.UI.BaseMeshEffect, the base of effects that change a Graphic's mesh.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class BaseMeshEffect : UIBehaviour
	{
		/// <summary>The Graphic on the same object.</summary>
		protected Graphic graphic
		{
			get { return GetComponent<Graphic>(); }
		}

		public abstract void ModifyMesh(VertexHelper vh);
	}
}
