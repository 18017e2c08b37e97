using UnityEngine;

/// <summary>
/// Keeps a single camera behind the player's entity at a distance and elevation interpolated by
/// CurrentThrottle.
/// </summary>
public class CameraController: MonoBehaviour
{
	#region Static interface

	private static CameraController s_Instance;
	public static CameraController Instance { get { return s_Instance; } }

	#endregion
	
	/// <summary>
	/// The distance between the player when the camera aim the player.
	/// </summary>
	public float _MinimumDistance;
	/// <summary>
	/// The distance between the player when the camera is on his back.
	/// </summary>
	public float _MaximumDistance;
	/// <summary>
	/// The elevation angle of the camera at minimum distance.
	/// </summary>
	public float _ElevationAngleAtMinimumDistance;
	/// <summary>
	/// The elevation angle of the camera at maximum distance.
	/// </summary>
	public float _ElevationAngleAtMaximumDistance;
	/// <summary>
	/// The current interpolation between minimum and maximum distance (0: minimum; 1: maximum)
	/// </summary>
	private float m_CurrentThrottle;

	public float CurrentThrottle
	{
		get { return m_CurrentThrottle; }
		set
		{
			// Clamped to 0..1, since it is used directly as a Lerp factor.
			value = Mathf.Clamp01(value);
			if (value != m_CurrentThrottle)
			{
				m_CurrentThrottle = value;
			}
		}
	}

	#region Messages
	private void Awake()
	{
		// A second camera controller disables itself and leaves the first one registered.
		if (s_Instance != null)
		{
			gameObject.SetActive(false);
			Debug.LogErrorFormat("More than one instance of CameraController in the scene : {0} & {1}", s_Instance.name, name);
			return;
		}
		s_Instance = this;

		m_CurrentThrottle = 0f;
		// Starts halfway between the minimum and maximum distance.
		CurrentThrottle = .5f;
	}
	private void OnDestroy()
	{
		if (this == s_Instance)
			s_Instance = null;
	}

	/// <summary>
	/// Runs in LateUpdate so it follows the entity after it has moved this frame.
	/// </summary>
	private void LateUpdate()
	{
		if (PlayerController.Instance == null)
			return;
		EntityController Entity = PlayerController.Instance.ControlledEntity;
		if (Entity == null)
			return;

		float Distance = Mathf.Lerp(_MinimumDistance, _MaximumDistance, m_CurrentThrottle);
		float Elevation = Mathf.Lerp(_ElevationAngleAtMinimumDistance, _ElevationAngleAtMaximumDistance, m_CurrentThrottle);
		// The offset is in the entity's local space, behind (-z) and raised by the elevation:
		// distance 5 at 30 degrees gives up 2.5 and back 4.33.
		Vector3 CameraPosition = Entity.CameraTarget.position + Distance * Entity.transform.TransformDirection(0f, Mathf.Sin(Elevation * Mathf.Deg2Rad), -Mathf.Cos(Elevation * Mathf.Deg2Rad));
		transform.position = CameraPosition;
		transform.LookAt(Entity.CameraTarget, Vector3.up);
	}
	#endregion
}
