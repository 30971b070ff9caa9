// Stands in for the Unity engine: Camera, a perspective camera's settings and projection maths; nothing is rendered.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private const string k_MainCameraTag = "MainCamera";

		private float m_Aspect = -1f;
		private bool m_HasCustomProjection;
		private Matrix4x4 m_CustomProjection;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float orthographicSize { get; set; } = 5f;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public int cullingMask { get; set; } = -1;
		public RenderTexture targetTexture { get; set; }

		/// <summary>The part of the screen drawn to, in 0..1 of its width and height.</summary>
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The first enabled camera tagged MainCamera, or null.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera cam in FindObjectsOfType<Camera>())
				{
					if (cam.enabled && cam.CompareTag(k_MainCameraTag))
					{
						return cam;
					}
				}
				return null;
			}
		}

		private float pixelWidth { get { return (targetTexture != null ? targetTexture.width : Screen.width) * rect.width; } }
		private float pixelHeight { get { return (targetTexture != null ? targetTexture.height : Screen.height) * rect.height; } }

		/// <summary>Width over height: the drawn area's unless one was set.</summary>
		public float aspect
		{
			get
			{
				if (m_Aspect > 0f)
				{
					return m_Aspect;
				}
				return pixelHeight > 0f ? pixelWidth / pixelHeight : 1f;
			}
			set
			{
				m_Aspect = value;
			}
		}

		/// <summary>Camera space to clip space (OpenGL style, -1..1 depth); a set matrix stays until reset.</summary>
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_HasCustomProjection)
				{
					return m_CustomProjection;
				}
				float f = 1f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
				float n = nearClipPlane;
				float fa = farClipPlane;
				Matrix4x4 m = new Matrix4x4();
				m.m00 = f / aspect;
				m.m11 = f;
				m.m22 = -(fa + n) / (fa - n);
				m.m23 = -2f * fa * n / (fa - n);
				m.m32 = -1f;
				return m;
			}
			set
			{
				m_CustomProjection = value;
				m_HasCustomProjection = true;
			}
		}

		public void ResetProjectionMatrix()
		{
			m_HasCustomProjection = false;
		}

		/// <summary>World to camera space: the camera looks down -z, as in Unity.</summary>
		internal Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 flipZ = Matrix4x4.identity;
				flipZ.m22 = -1f;
				return flipZ * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
			}
		}

		/// <summary>x and y in 0..1 across the camera's view, z the distance in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
			float w = clip.w != 0f ? clip.w : 1f;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
		}

		/// <summary>x and y in pixels, z the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		/// <summary>The world point at z in front of the camera under the given viewport point.</summary>
		private Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 inverseProjection = projectionMatrix.inverse;
			float ndcX = position.x * 2f - 1f;
			float ndcY = position.y * 2f - 1f;
			Vector3 nearPoint = inverseProjection.MultiplyPoint(new Vector3(ndcX, ndcY, -1f));
			Vector3 farPoint = inverseProjection.MultiplyPoint(new Vector3(ndcX, ndcY, 1f));
			float span = farPoint.z - nearPoint.z;
			float t = span != 0f ? (-position.z - nearPoint.z) / span : 0f;
			Vector3 view = nearPoint + (farPoint - nearPoint) * t;
			return worldToCameraMatrix.inverse.MultiplyPoint3x4(view);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			float width = targetTexture != null ? targetTexture.width : Screen.width;
			float height = targetTexture != null ? targetTexture.height : Screen.height;
			return new Vector3((position.x - rect.x * width) / pixelWidth, (position.y - rect.y * height) / pixelHeight, position.z);
		}

		private Vector3 ViewportToScreenPoint(Vector3 position)
		{
			float width = targetTexture != null ? targetTexture.width : Screen.width;
			float height = targetTexture != null ? targetTexture.height : Screen.height;
			return new Vector3(position.x * pixelWidth + rect.x * width, position.y * pixelHeight + rect.y * height, position.z);
		}

		/// <summary>The ray from the near plane through the viewport point.</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 from = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 to = ViewportToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
			return new Ray(from, to - from);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}

		/// <summary>Takes the other camera's settings, place and layer.</summary>
		public void CopyFrom(Camera other)
		{
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
			gameObject.layer = other.gameObject.layer;
			fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			orthographicSize = other.orthographicSize;
			clearFlags = other.clearFlags;
			backgroundColor = other.backgroundColor;
			cullingMask = other.cullingMask;
			targetTexture = other.targetTexture;
			rect = other.rect;
			m_Aspect = other.m_Aspect;
			m_HasCustomProjection = other.m_HasCustomProjection;
			m_CustomProjection = other.m_CustomProjection;
		}

		/// <summary>Nothing is rendered here.</summary>
		public void Render() { }
	}
}
