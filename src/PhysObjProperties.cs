/*
 * Gives each physics prop a score and collision feedback. Start caches its AudioSource, finds the
 * RoomManager by tag, sets the rigidbody's centre of mass and fixes a point value from the
 * starting height. A collision with a "Paw" object plays the hit clip. The first collision with a
 * "Floor" object plays a random crash clip, reports the name and points to
 * RoomManager.ObjHitFloor, and spawns crash and dust particles. hasHitFloor keeps that report to
 * one per object.
 */
using System;
using UnityEngine;

[System.Serializable]
public class audioClips
{
    public AudioClip audio1;
    public AudioClip audio2;
    public AudioClip audio3;
    public AudioClip hitAudio1;
}

[System.Serializable]
public class PhysObjProperties : MonoBehaviour
{
    private string objName;
    public int basePointValue;
    private int pointValue;
    public objTypeNames objType;
    private string objTypeStr;
    private string[] objTypeList;
    public bool isBreakable;
    public GameObject breakPieces;
    public Vector3 massCenter;
    public audioClips audios;
    public GameObject crashParticles;
    public GameObject dustParticles;
    private ParticleSystem particles1;
    private ParticleSystem particles2;
    private AudioClip[] audioList;
    private ParticleSystem particleSys;
    private AudioSource sound;
    private bool hasHitFloor;
    private RoomManager stats;

    public PhysObjProperties()
    {
        basePointValue = 100;
        objTypeList = new string[]{"Food", "Kitchen", "Appliance", "Furniture", "Electronics", "Bedding", "Games", "Toy", "Office", "Toiletry", "Trash"};
        audios = new audioClips();
        audioList = new AudioClip[3];
    }

    public virtual void Start()
    {
        objName = gameObject.name;
        objTypeStr = objType.ToString();
        // Requires an active object tagged "RoomManager" that carries a RoomManager component when
        // Start runs.
        stats = (RoomManager)GameObject.FindWithTag("RoomManager").GetComponent(typeof(RoomManager));
        rigidbody.centerOfMass = massCenter;
        particleSys = (ParticleSystem)GetComponent(typeof(ParticleSystem));
        // Integer division happens first, so base 100 gives 10, and a prop starting at y=2.4
        // rounds to 2 and scores 10*3 = 30; base 105 also gives 10.
        pointValue = (int)(basePointValue / 10 * (Mathf.Round(transform.position.y) + 1));
        sound = (AudioSource)GetComponent(typeof(AudioSource));
        audioList[0] = audios.audio1;
        audioList[1] = audios.audio2;
        audioList[2] = audios.audio3;
    }

    public virtual void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Paw")
        {
            sound.clip = audios.hitAudio1;
            sound.Play();
        }

        if (collision.gameObject.tag == "Floor" && hasHitFloor == false)
        {
            // The integer Random.Range excludes its upper bound, so the index is 0, 1 or 2.
            sound.clip = audioList[UnityEngine.Random.Range(0,audioList.Length)];
            sound.Play();
            stats.ObjHitFloor(objName,pointValue);
            // Set after the report, so later floor bounces neither score again nor spawn
            // particles, though paw hits keep playing sound.
            hasHitFloor = true;
            Instantiate(crashParticles,transform.position,transform.rotation);
            Instantiate(dustParticles,transform.position,transform.rotation);
        }
    }
}
