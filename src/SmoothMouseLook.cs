/*
 * Smooths mouse look by averaging recent accumulated yaw and pitch and applying them relative to
 * the starting local rotation. Each frame adds scaled mouse input to the running totals, clamps
 * pitch, and keeps a rolling history for each axis.
 */
using UnityEngine;

[System.Serializable]
public class SmoothMouseLook : MonoBehaviour
{
	private float rotationX = 0f;
	private float rotationY = 0f;
	public float sensitivityX = 2f;
	public float sensitivityY = 2f;
	public float defaultSensX = 2.0f;
	public float defaultSensY = 2.0f;
	private Quaternion xQuaternion;
	private Quaternion yQuaternion;
	private Quaternion originalRotation;
	public float minimumY = -60F;
	public float maximumY = 60F;
	public int frameCounterX = 35;
	public int frameCounterY = 35;
	private UnityScript.Lang.Array rotArrayX = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array rotArrayY = new UnityScript.Lang.Array();

	public virtual void Start()
	{
		Screen.lockCursor = true;
		if (rigidbody)
		{
			rigidbody.freezeRotation = true;
		}
		originalRotation = transform.localRotation;
		sensitivityX = defaultSensX * PlayerPrefs.GetInt("Sensitivity", 1);
		// A nonzero InvertY preference negates the vertical sensitivity.
		sensitivityY = defaultSensY * PlayerPrefs.GetInt("Sensitivity", 1) * (PlayerPrefs.GetInt("InvertY", 0) == 0 ? 1 : -1);
	}

	public virtual void Update()
	{
		float rotAverageX = 0f;
		rotationX += Input.GetAxis("Mouse X") * sensitivityX;
		// The history is appended and then trimmed, so it settles at frameCounterX - 1 values;
		// with 35, yaw is the mean of the last 34 totals, which lags behind fast moves.
		rotArrayX[rotArrayX.length] = rotationX;
		if (rotArrayX.length >= frameCounterX)
		{
			rotArrayX.RemoveAt(0);
		}
		for (int i = 0; i < rotArrayX.length; i++)
		{
			rotAverageX += (float) rotArrayX[i];
		}
		rotAverageX /= rotArrayX.length;
		float rotAverageY = 0f;
		rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
		// Clamping before the value is stored keeps the averaged pitch within minimumY and
		// maximumY as well.
		rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
		rotArrayY[rotArrayY.length] = rotationY;
		if (rotArrayY.length >= frameCounterY)
		{
			rotArrayY.RemoveAt(0);
		}
		for (int j = 0; j < rotArrayY.length; j++)
		{
			rotAverageY += (float) rotArrayY[j];
		}
		rotAverageY /= rotArrayY.length;
		xQuaternion = Quaternion.AngleAxis(rotAverageX, Vector3.up);
		yQuaternion = Quaternion.AngleAxis(rotAverageY, Vector3.left);
		transform.localRotation = originalRotation * xQuaternion * yQuaternion;
	}
}
