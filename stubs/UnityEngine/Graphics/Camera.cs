// Stand-in for UnityEngine.Camera: keeps its settings and converts points between world, viewport and screen with plain
// perspective / orthographic maths from its transform; nothing is rendered.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		const float k_NearClipPlane = 0.3f;

		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public RenderTexture targetTexture { get; set; }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;

		// The enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera cam in FindObjectsOfType<Camera>())
				{
					if (cam.enabled && cam.CompareTag("MainCamera")) return cam;
				}
				return null;
			}
		}

		// Fills `cameras` with the enabled cameras of active objects; returns how many were put in.
		public static int GetAllCameras(Camera[] cameras)
		{
			int count = 0;
			foreach (Camera cam in FindObjectsOfType<Camera>())
			{
				if (!cam.enabled) continue;
				if (count >= cameras.Length) break;
				cameras[count++] = cam;
			}
			return count;
		}

		// Size of the image it draws: its target texture, else the screen.
		int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

		// Half the height of the view at `distance` in front of the camera.
		float HalfHeightAt(float distance)
		{
			return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		// Viewport: (0,0) bottom-left to (1,1) top-right of the view; z is the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfH = HalfHeightAt(local.z);
			float halfW = halfH * aspect;
			if (halfH == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(0.5f + local.x / (2f * halfW), 0.5f + local.y / (2f * halfH), local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfH = HalfHeightAt(position.z);
			float halfW = halfH * aspect;
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z);
			return transform.position + transform.rotation * local;
		}

		// The ray from the camera through a screen point (pixels, origin bottom-left), starting on the near plane.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 viewport = new Vector3(position.x / pixelWidth, position.y / pixelHeight, k_NearClipPlane);
			Vector3 origin = ViewportToWorldPoint(viewport);
			Vector3 direction = orthographic ? transform.rotation * Vector3.forward : (origin - transform.position);
			return new Ray(origin, direction);
		}
	}
}
