using UnityEngine;

[System.Serializable]
public class NewMouseLook : MonoBehaviour
{
	public float sensitivityX = 10;
	public float sensitivityY = 10;
	public float minY = -85;
	public float maxY = 85;
	public bool inverted = false;
	// Update is called once per frame

	public virtual void Update()
	{
		// By default, moving the mouse up gives a negative pitch, tilting the view upward.
		int inv = !(inverted) ? -1 : 1;
		// Yaw turns around the world up axis so it does not pick up roll; pitch turns around the
		// local axis and is not clamped to minY or maxY.
		transform.Rotate(new Vector3(0, Input.GetAxis("Mouse X") * sensitivityX, 0), Space.World);
		transform.Rotate(new Vector3(inv * Input.GetAxis("Mouse Y") * sensitivityY, 0, 0));
		Debug.Log(transform.rotation.x);
	}
}
