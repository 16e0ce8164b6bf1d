using Telreto;
using UnityEngine;

/// <summary>
/// OrthographicCamera 로 2.5D 를 구성한 경우, Sorting 된 기준으로 랜더링을 하도록 하기 위해서 TransparencySortMode 를 재설정 하는 스크립트
/// </summary>
public class CameraOrthographicSortMode : MonoBehaviour
{
	void Awake()
	{
		// Orthographic sorting makes transparent objects sort by depth along the camera's view
		// axis rather than by distance from the camera position.
		this.camera.transparencySortMode = TransparencySortMode.Orthographic;
	}
	
	void Start ()
	{
	
	}

	void Update ()
	{
	
	}
}
