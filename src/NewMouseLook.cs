using UnityEngine;

[System.Serializable]
public class NewMouseLook : MonoBehaviour
{
	public float sensitivityX = 10;
	public float sensitivityY = 10;
	public float minY = -85;
	public float maxY = 85;
	public bool inverted = false;

	public virtual void Start()
	{
		inverted = PlayerPrefs.GetInt("InvertY", 0) != 0;
		sensitivityX *= PlayerPrefs.GetInt("Sensitivity", 1);
		sensitivityY *= PlayerPrefs.GetInt("Sensitivity", 1);
	}

	// Update is called once per frame

	public virtual void Update()
	{
		// By default, moving the mouse up gives a negative pitch, tilting the view upward.
		int inv = !(inverted) ? -1 : 1;
		// Yaw turns around the world up axis so it does not pick up roll; pitch turns around the
		// local axis and stays between minY and maxY.
		transform.Rotate(new Vector3(0, Input.GetAxis("Mouse X") * sensitivityX, 0), Space.World);
		float pitch = transform.localRotation.eulerAngles.x;
		pitch = pitch > 180 ? pitch - 360 : pitch;
		transform.Rotate(new Vector3(Mathf.Clamp(pitch + inv * Input.GetAxis("Mouse Y") * sensitivityY, minY, maxY) - pitch, 0, 0));
		Debug.Log(transform.rotation.x);
	}
}
