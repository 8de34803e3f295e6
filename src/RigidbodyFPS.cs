/*
 * First-person controller that drives a Rigidbody capsule through a state machine of standing,
 * walking, sprinting, crouching, crouch-walking and jumping. Update reads input, snaps the camera
 * to standing or crouched height, and switches currState, recording the old state in prevState and
 * setting speed. FixedUpdate turns the move axes into a clamped velocity change scaled by speed
 * and applies its own gravity. Jumps and crouch lunges are one-off velocity changes sized by
 * CalculateJumpVerticalSpeed, which grows with crouchTime charged while crouching still. Leaving
 * JUMPING needs setGrounded(true) on landing.
 */
using System;
using UnityEngine;
/// <summary>
/// Unity adds a Rigidbody and CapsuleCollider when this component is attached, since Start and
/// FixedUpdate use the rigidbody without checks.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]

[System.Serializable]
public class RigidbodyFPS : MonoBehaviour
{
    public float speed;
    public float gravity;
    /// <summary>
    /// Per-axis cap on the horizontal velocity change applied in one physics step.
    /// </summary>
    public float maxVelocityChange;
    public float jumpHeight;
    private AudioSource soundSource;
    /// <summary>
    /// Written only by setGrounded.
    /// </summary>
    private bool grounded;
    /// <summary>
    /// Derived from speed in Start; speed itself is then overwritten with one of these as the state
    /// changes.
    /// </summary>
    private float sprintSpeed;
    private float startSpeed;
    private float airMove;
    private int extraJumpTime;
    /// <summary>
    /// Seconds spent still in CROUCHING, capped at 1; each second adds 4 to the jump height.
    /// </summary>
    private float crouchTime;
    private float crouchSpeed;
    public Camera FPSCamera;
    private float cameraDefaultY;
    private float cameraCrouchY;
    public States currState;
    /// <summary>
    /// Read by FixedUpdate to tell a lunge apart from other jumps.
    /// </summary>
    public States prevState;
    private Vector3 forwardDir;

    /// <summary>
    /// With these defaults sprintSpeed is 8, crouchSpeed 2 and a plain jump starts at about 6.32.
    /// </summary>
    public RigidbodyFPS()
    {
        speed = 4f;
        gravity = 10f;
        maxVelocityChange = 10f;
        jumpHeight = 2f;
        airMove = 1f;
    }

    public virtual void Start()
    {
        prevState = States.STANDING;
        currState = States.STANDING;
        // Rotation is frozen so collisions cannot tip the capsule, and built-in gravity is off
        // because FixedUpdate applies its own.
        rigidbody.freezeRotation = true;
        rigidbody.useGravity = false;
        sprintSpeed = speed * 2;
        crouchSpeed = speed / 2;
        startSpeed = speed;
        // FPSCamera must be assigned; the crouch height is 0.5 below its starting local height.
        cameraDefaultY = FPSCamera.transform.localPosition.y;
        cameraCrouchY = cameraDefaultY - 0.5f;
        soundSource = (AudioSource)GetComponent(typeof(AudioSource));
        // Uses the same key and default that MainMenu writes.
        FPSCamera.fieldOfView = PlayerPrefs.GetInt("FOV", 60);
    }

    public virtual void Update()
    {
        // Any loss of ground contact outside JUMPING, such as walking off a ledge, counts as a
        // jump. Because this runs before the branches, the crouching branches below only ever run
        // while grounded.
        if (grounded == false && currState != States.JUMPING)
        {
            crouchTime = 0;
            prevState = currState;
            currState = States.JUMPING;
        }

        if (currState == States.STANDING)
        {
            // The camera height snaps with no smoothing; the comparison just avoids rewriting the
            // position every frame.
            if (FPSCamera.transform.localPosition.y != cameraDefaultY)
            {
                FPSCamera.transform.localPosition = new Vector3(FPSCamera.transform.localPosition.x, cameraDefaultY, FPSCamera.transform.localPosition.z);
            }

            // Movement wins: crouch and jump from standing are read only when both axes are zero.
            if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0)
            {
                speed = startSpeed;
                prevState = currState;
                currState = States.WALKING;
            }
            else
            {
                if (Input.GetButtonDown("Crouch"))
                {
                    speed = crouchSpeed;
                    crouchTime = 0;
                    prevState = currState;
                    currState = States.CROUCHING;
                }
                else
                {
                    if (Input.GetButtonDown("Jump") && grounded == true)
                    {
                        // VelocityChange ignores mass; with defaults this is sqrt(2*2*10), about
                        // 6.32 upward.
                        rigidbody.AddForce(new Vector3(0, CalculateJumpVerticalSpeed(false), 0), ForceMode.VelocityChange);
                        soundSource.Play();
                        prevState = currState;
                        currState = States.JUMPING;
                    }
                }
            }
        }
        else if (currState == States.WALKING)
        {
            if (FPSCamera.transform.localPosition.y != cameraDefaultY)
            {
                FPSCamera.transform.localPosition = new Vector3(FPSCamera.transform.localPosition.x, cameraDefaultY, FPSCamera.transform.localPosition.z);
            }

            // Going idle leaves speed alone, since WALKING already runs at startSpeed.
            if (Input.GetAxis("Horizontal") == 0 && Input.GetAxis("Vertical") == 0)
            {
                prevState = currState;
                currState = States.STANDING;
            }
            else
            {
                // Jump is checked before sprint and crouch, so it wins when pressed on the same
                // frame.
                if (Input.GetButtonDown("Jump") && grounded == true)
                {
                    rigidbody.AddForce(new Vector3(0, CalculateJumpVerticalSpeed(false), 0), ForceMode.VelocityChange);
                    soundSource.Play();
                    prevState = currState;
                    currState = States.JUMPING;
                }
                else
                {
                    if (Input.GetButton("Sprint"))
                    {
                        speed = sprintSpeed;
                        prevState = currState;
                        currState = States.SPRINTING;
                    }
                    else
                    {
                        if (Input.GetButtonDown("Crouch"))
                        {
                            speed = crouchSpeed;
                            crouchTime = 0;
                            prevState = currState;
                            currState = States.CROUCHWALKING;
                        }
                    }
                }
            }
        }
        else if (currState == States.JUMPING)
        {
            // Only the camera is restored here; the state leaves JUMPING through setGrounded, and
            // speed keeps whatever the previous state set, e.g. sprintSpeed after a sprint jump.
            if (FPSCamera.transform.localPosition.y != cameraDefaultY)
            {
                FPSCamera.transform.localPosition = new Vector3(FPSCamera.transform.localPosition.x, cameraDefaultY, FPSCamera.transform.localPosition.z);
            }
        }
        else if (currState == States.CROUCHING)
        {
            if (FPSCamera.transform.localPosition.y != cameraCrouchY)
            {
                FPSCamera.transform.localPosition = new Vector3(FPSCamera.transform.localPosition.x, cameraCrouchY, FPSCamera.transform.localPosition.z);
            }

            // Standing up does not restore speed; STANDING sets startSpeed once movement begins.
            if (Input.GetButtonUp("Crouch"))
            {
                crouchTime = 0;
                prevState = currState;
                currState = States.STANDING;
            }
            else
            {
                if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0)
                {
                    prevState = currState;
                    currState = States.CROUCHWALKING;
                }
                else
                {
                    if (Input.GetButtonDown("Jump"))
                    {
                        // Camera forward with 0.1 taken off its y, not normalised; looking level,
                        // (0,0,1) becomes (0,-0.1,1).
                        var lungeDirection = new Vector3(FPSCamera.transform.forward.x, FPSCamera.transform.forward.y - 0.1f, FPSCamera.transform.forward.z);
                        // At full charge the jump speed is sqrt(2*(2+4)*10), about 10.95, so the
                        // lunge adds about 13.7 along that vector.
                        rigidbody.AddForce(CalculateJumpVerticalSpeed(false) * 1.25f * lungeDirection, ForceMode.VelocityChange);
                        soundSource.Play();
                        // Reset only after the force has been computed, so the charge is spent on
                        // this lunge.
                        crouchTime = 0;
                        prevState = currState;
                        currState = States.JUMPING;
                    }
                    else
                    {
                        // Charge is capped at 1 second; half a second still raises the jump-height
                        // term from 2 to 4.
                        crouchTime = Mathf.Min(crouchTime + Time.deltaTime, 1);
                    }
                }
            }
        }
        else if (currState == States.CROUCHWALKING)
        {
            if (FPSCamera.transform.localPosition.y != cameraCrouchY)
            {
                FPSCamera.transform.localPosition = new Vector3(FPSCamera.transform.localPosition.x, cameraCrouchY, FPSCamera.transform.localPosition.z);
            }

            if (Input.GetAxis("Horizontal") == 0 && Input.GetAxis("Vertical") == 0)
            {
                prevState = currState;
                currState = States.CROUCHING;
            }
            else
            {
                // Standing up while moving returns to walking speed and drops the charge.
                if (Input.GetButtonUp("Crouch"))
                {
                    speed = startSpeed;
                    crouchTime = 0;
                    prevState = currState;
                    currState = States.WALKING;
                }
                else
                {
                    // crouchTime carries over from CROUCHING, since that transition does not reset
                    // it, so this jump uses any stored charge.
                    if (Input.GetButtonDown("Jump"))
                    {
                        rigidbody.AddForce(new Vector3(0, CalculateJumpVerticalSpeed(false), 0), ForceMode.VelocityChange);
                        soundSource.Play();
                        prevState = currState;
                        currState = States.JUMPING;
                    }
                }
            }
        }
        else if (currState == States.SPRINTING)
        {
            if (FPSCamera.transform.localPosition.y != cameraDefaultY)
            {
                FPSCamera.transform.localPosition = new Vector3(FPSCamera.transform.localPosition.x, cameraDefaultY, FPSCamera.transform.localPosition.z);
            }

            // && binds tighter than ||: sprinting ends on releasing Sprint or when both axes are
            // zero.
            if (Input.GetButtonUp("Sprint") || Input.GetAxis("Horizontal") == 0 && Input.GetAxis("Vertical") == 0)
            {
                speed = startSpeed;
                prevState = currState;
                currState = States.WALKING;
            }
            else
            {
                if (Input.GetButtonDown("Jump"))
                {
                    // Factor 3 gives 1.5 times the plain jump height; with defaults sqrt(60),
                    // about 7.75.
                    rigidbody.AddForce(new Vector3(0, CalculateJumpVerticalSpeed(true), 0), ForceMode.VelocityChange);
                    soundSource.Play();
                    prevState = currState;
                    currState = States.JUMPING;
                }
            }
        }
    }

    public virtual void FixedUpdate()
    {
        // Steering is skipped only in JUMPING entered from CROUCHING, a lunge or leaving ground
        // while crouched, so a lunge keeps its momentum.
        if (currState != States.JUMPING || prevState != States.CROUCHING)
        {
            airMove = (grounded == false ? 0.1f : 1);
            var targetVelocity = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
            // Input is converted from local to world space so movement follows the body's facing.
            targetVelocity = transform.TransformDirection(targetVelocity);
            targetVelocity *= speed;
            var velocity = rigidbody.velocity;
            // The change that would reach the target in one step; target (0,0,4) against current
            // (0,0,1) gives 3 on the ground and 0.3 in the air.
            var velocityChange = targetVelocity - velocity;
            velocityChange.x = Mathf.Clamp(velocityChange.x, -maxVelocityChange, maxVelocityChange);
            velocityChange.z = Mathf.Clamp(velocityChange.z, -maxVelocityChange, maxVelocityChange);
            // Zeroed so jumps and gravity alone control vertical motion.
            velocityChange.y = 0;
            rigidbody.AddForce(velocityChange * airMove, ForceMode.VelocityChange);
        }

        // Force mode with mass times gravity yields a downward acceleration of gravity, 10 by
        // default, in every state, lunges included.
        rigidbody.AddForce(new Vector3(0, -gravity * rigidbody.mass, 0));
    }

    /// <summary>
    /// sqrt(2*g*h) is the launch speed that rises h under gravity g; factor 3 means 1.5 times h,
    /// and crouchTime adds up to 4 to h.
    /// </summary>
    public virtual float CalculateJumpVerticalSpeed(bool sprintJump)
    {
        int factor = (sprintJump == false ? 2 : 3);
        return Mathf.Sqrt(factor * (jumpHeight + 4 * crouchTime) * gravity);
    }

    public virtual void setGrounded(bool val)
    {
        // The old grounded value is compared before the assignment below, so only a false-to-true
        // change while JUMPING counts as landing.
        if (currState == States.JUMPING)
        {
            if (val == true && grounded == false)
            {
                crouchTime = 0;
                prevState = currState;
                currState = States.STANDING;
            }
        }

        grounded = val;
    }
}
