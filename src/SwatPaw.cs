/*
 * Drives a paw with three attacks through the swatting state: 0 is idle, 1 sweeps from endAng up
 * to startAng, 2 sweeps from startAng down to endAng, and 3 is a forward poke. When idle, Update
 * starts an attack from input, then steps it each frame until it ends and resets the paw to its
 * rest pose. togglePaw shows the paw meshes and enables Paw-PhysObj collisions only during an
 * attack. OnCollisionEnter pushes struck bodies along the parent's axes according to the current
 * state. Nothing moves while Time.timeScale is 0 or the room reports game over.
 */
using UnityEngine;

[System.Serializable]
public class SwatPaw : MonoBehaviour
{
	public int swatArc = 160;
	public int swatSpeed = 400;
	public int swatForce = 1000;
	public Mesh rightPawMesh;
	public Mesh leftPawMesh;
	public Mesh rightPawOutlineMesh;
	public Mesh leftPawOutlineMesh;
	public GameObject outlineObj;
	public soundClips swatAudios = new soundClips();
	private int defaultAng;
	private int startAng;
	private int endAng;
	private float startPosZ;
	private float rightPosX;
	private float leftPosX;
	private Vector3 defaultPos;
	private int swatting = 0;
	private int pawLayer;
	private int physObjLayer;
	private MeshRenderer thisMeshRenderer;
	private MeshFilter thisMeshFilter;
	private Transform thisTransform;
	private Rigidbody thisRigidbody;
	private MeshFilter outlineMeshFilter;
	private MeshRenderer outlineMeshRenderer;
	private int pokeRot = 270;
	private RoomManager stats;
	private AudioClip[] swatAudioList = new AudioClip[3];
	private AudioSource swatSound;
	private bool canPlaySwatSound = true;
	private bool triggerLDown = false;
	private bool triggerRDown = false;

	public virtual void Start()
	{
		defaultAng = (int)GetComponent<Rigidbody>().transform.localRotation.eulerAngles.y;
		// The arc is centred on the rest yaw: with a rest yaw of 180 and swatArc 160, startAng is
		// 260 and endAng is 100.
		startAng = defaultAng + swatArc / 2;
		endAng = defaultAng - swatArc / 2;
		defaultPos = GetComponent<Rigidbody>().transform.localPosition;
		startPosZ = -1;
		rightPosX = defaultPos.x;
		// The left paw mirrors the rest position across local x.
		leftPosX = -defaultPos.x;
		pawLayer = LayerMask.NameToLayer("Paw");
		physObjLayer = LayerMask.NameToLayer("PhysObj");
		thisMeshRenderer = (MeshRenderer) GetComponent(typeof(MeshRenderer));
		thisMeshFilter = (MeshFilter) GetComponent(typeof(MeshFilter));
		thisTransform = transform;
		thisRigidbody = rigidbody;
		outlineMeshFilter = (MeshFilter) outlineObj.GetComponent(typeof(MeshFilter));
		outlineMeshRenderer = (MeshRenderer) outlineObj.GetComponent(typeof(MeshRenderer));
		pokeRot = 270;
		// Requires an object tagged RoomManager; its gameOver flag blocks both new and ongoing
		// attacks.
		stats = (RoomManager) GameObject.FindWithTag("RoomManager").GetComponent(typeof(RoomManager));
		swatSound = (AudioSource) GetComponent(typeof(AudioSource));
		swatAudioList[0] = swatAudios.swatAudio1;
		swatAudioList[1] = swatAudios.swatAudio2;
		swatAudioList[2] = swatAudios.swatAudio3;
		// The paw starts hidden, with collisions against PhysObj turned off.
		togglePaw(false);
	}

	public virtual void Update()
	{
		if (Time.timeScale != 0)
		{
			if (swatting == 0 && !(stats.gameOver))
			{
				// Buttons fire once per press. An analog trigger fires once and then sets
				// triggerLDown until its axis returns to 0 further down, so a held trigger does
				// not repeat.
				if (Input.GetButtonDown("Swat1") || (Input.GetAxisRaw("Swat1") != 0 && !(triggerLDown)))
				{
					Quaternion swatRotation = thisRigidbody.transform.localRotation;
					swatRotation.eulerAngles = new Vector3(0f, endAng, 0f);
					thisRigidbody.transform.localRotation = swatRotation;
					Vector3 swatPosition = thisRigidbody.transform.localPosition;
					swatPosition.x = leftPosX;
					thisRigidbody.transform.localPosition = swatPosition;
					thisMeshFilter.mesh = leftPawMesh;
					outlineMeshFilter.mesh = leftPawOutlineMesh;
					// The poke tilt follows the last side used: 90 after a left sweep, and 270
					// after a right sweep or at start.
					pokeRot = 90;
					swatting = 1;
					togglePaw(true);
					swatSound.clip = swatAudioList[UnityEngine.Random.Range(0, swatAudioList.Length)];
					swatSound.Play();
					triggerLDown = true;
				}
				else if (Input.GetButtonDown("Swat2") || (Input.GetAxisRaw("Swat2") != 0 && !(triggerRDown)))
				{
					Quaternion swatRotation = thisRigidbody.transform.localRotation;
					swatRotation.eulerAngles = new Vector3(0f, startAng, 0f);
					thisRigidbody.transform.localRotation = swatRotation;
					Vector3 swatPosition = thisRigidbody.transform.localPosition;
					swatPosition.x = rightPosX;
					thisRigidbody.transform.localPosition = swatPosition;
					thisMeshFilter.mesh = rightPawMesh;
					outlineMeshFilter.mesh = rightPawOutlineMesh;
					pokeRot = 270;
					swatting = 2;
					togglePaw(true);
					swatSound.clip = swatAudioList[UnityEngine.Random.Range(0, swatAudioList.Length)];
					swatSound.Play();
					triggerRDown = true;
				}
				else if (Input.GetButtonDown("Swat3"))
				{
					Quaternion swatRotation = thisRigidbody.transform.localRotation;
					// The poke tilts the paw by pokeRot on x and pulls it back to startPosZ before
					// it extends.
					swatRotation.eulerAngles = new Vector3(pokeRot, defaultAng, 0f);
					thisRigidbody.transform.localRotation = swatRotation;
					Vector3 swatPosition = thisRigidbody.transform.localPosition;
					swatPosition.z = startPosZ;
					thisRigidbody.transform.localPosition = swatPosition;
					swatting = 3;
					togglePaw(true);
					swatSound.clip = swatAudioList[UnityEngine.Random.Range(0, swatAudioList.Length)];
					swatSound.Play();
				}
			}
			else if (!(stats.gameOver))
			{
				if (swatting == 1)
				{
					// At a swatSpeed of 400 degrees per second, a 160 degree arc takes 0.4
					// seconds; the last step may overshoot before the paw snaps back to rest.
					if (!(thisRigidbody.transform.localRotation.eulerAngles.y >= startAng))
					{
						thisTransform.Rotate(Vector3.up, swatSpeed * Time.deltaTime);
					}
					else
					{
						Quaternion restRotation = thisRigidbody.transform.localRotation;
						restRotation.eulerAngles = new Vector3(0f, defaultAng, 0f);
						thisRigidbody.transform.localRotation = restRotation;
						swatting = 0;
						togglePaw(false);
					}
				}
				else if (swatting == 2)
				{
					if (!(thisRigidbody.transform.localRotation.eulerAngles.y <= endAng))
					{
						thisTransform.Rotate(Vector3.up, -swatSpeed * Time.deltaTime);
					}
					else
					{
						Quaternion restRotation = thisRigidbody.transform.localRotation;
						restRotation.eulerAngles = new Vector3(0f, defaultAng, 0f);
						thisRigidbody.transform.localRotation = restRotation;
						swatting = 0;
						togglePaw(false);
					}
				}
				else if (swatting == 3)
				{
					// The poke extends to 0.25 past the rest depth, holds there while Swat3 is
					// held, and returns on release.
					if (!(thisRigidbody.transform.localPosition.z >= defaultPos.z + 0.25f))
					{
						// A swatSpeed of 400 gives 4 units per second.
						thisTransform.Translate(Vector3.left * (swatSpeed / 100f) * Time.deltaTime);
					}
					else
					{
						Vector3 pokePosition = thisRigidbody.transform.localPosition;
						pokePosition.z = defaultPos.z + 0.25f;
						thisRigidbody.transform.localPosition = pokePosition;
						if (!(Input.GetButton("Swat3")))
						{
							Quaternion restRotation = thisRigidbody.transform.localRotation;
							restRotation.eulerAngles = new Vector3(0f, defaultAng, 0f);
							thisRigidbody.transform.localRotation = restRotation;
							Vector3 restPosition = thisRigidbody.transform.localPosition;
							restPosition.z = defaultPos.z;
							thisRigidbody.transform.localPosition = restPosition;
							swatting = 0;
							togglePaw(false);
						}
					}
				}
			}
			// These flags clear only while time is running, because this whole block is skipped
			// when the time scale is 0.
			if (Input.GetAxisRaw("Swat1") == 0)
			{
				triggerLDown = false;
			}
			if (Input.GetAxisRaw("Swat2") == 0)
			{
				triggerRDown = false;
			}
			// Keys 1 and 2 change swatForce in steps of 10 during play.
			if (Input.GetKeyDown("1"))
			{
				swatForce += 10;
			}
			if (Input.GetKeyDown("2"))
			{
				swatForce -= 10;
			}
		}
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
		float objMass = collision.rigidbody.mass;
		// The impulse grows linearly with mass: mass 1 gives 10 and mass 2 about 13.68, so heavier
		// objects leave slower (a velocity change of 10 versus about 6.84).
		float hitSpeed = (6.316f + 3.684f * objMass);
		if (swatting == 1)
		{
			collision.rigidbody.AddForce(thisTransform.parent.gameObject.transform.right * hitSpeed, ForceMode.Impulse);
		}
		else if (swatting == 2)
		{
			collision.rigidbody.AddForce(-thisTransform.parent.gameObject.transform.right * hitSpeed, ForceMode.Impulse);
		}
		else if (swatting == 3)
		{
			// The poke only pushes while the paw is still behind its rest depth, not while it is
			// held extended.
			if (!(thisRigidbody.transform.localPosition.z >= defaultPos.z))
			{
				collision.rigidbody.AddForce(new Vector3(thisTransform.parent.gameObject.transform.forward.x * hitSpeed, 0, thisTransform.parent.gameObject.transform.forward.z * hitSpeed), ForceMode.Impulse);
			}
		}
	}

	public virtual void togglePaw(bool on)
	{
		thisMeshRenderer.enabled = on;
		outlineMeshRenderer.enabled = on;
		Physics.IgnoreLayerCollision(pawLayer, physObjLayer, !on);
		// Hiding the paw resets canPlaySwatSound to true; showing it leaves the flag unchanged.
		canPlaySwatSound = !on || canPlaySwatSound;
	}
}
