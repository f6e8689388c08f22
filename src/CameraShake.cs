/*
 * Shakes the object's local position and rotation around the pose captured in Awake, starting at
 * the intensity set by Shake. The intensity drops by _decay every frame, so the defaults of 10 and
 * 1 last ten frames whatever the frame rate. The roll axis swings more than pitch or yaw.
 * Disabling the component restores the pose.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{

	Vector3 _originPosition;
	Quaternion _originRotation;
	float _decay;
	float _intensity;     

	void Awake()
	{
		_originPosition = transform.localPosition;
		_originRotation = transform.localRotation;
	}
	
	void Update ()
	{
		if (_intensity > 0)
		{
			// The decay is applied before the offset, so the first shaken frame already uses
			// intensity minus decay.
			_intensity = Mathf.Max(0,_intensity-_decay);

			transform.localPosition = _originPosition + Random.insideUnitSphere * _intensity;
			transform.localRotation = Quaternion.Euler (
				_originRotation.eulerAngles + 
				new Vector3(
				Random.Range(-_intensity,_intensity) * .3f,
				Random.Range(-_intensity,_intensity) *.3f,
				Random.Range(-_intensity, _intensity)));
		}
	}
	
    public void Shake(float intensity=10, float decay=1)
	{
		_intensity = intensity;
		_decay = decay;
	}
	
	void OnDisable()
	{
		_intensity = 0;
		transform.localPosition = _originPosition;
		transform.localRotation = _originRotation;
	}
}
