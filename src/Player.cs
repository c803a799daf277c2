/*
 * Drives a first-person rigidbody character. Update reads mouse look, zoom, sprint stamina, jump
 * and crouch input and probes the ground, while FixedUpdate turns the movement axes into
 * velocity-change forces at walk or sprint speed. The two halves share flags such as isSprinting,
 * isGrounded, isCrouched and canSprint, so each frame's Update acts on the sprint state that
 * FixedUpdate set before it. Crouching scales the object's Y axis, and that same scale sets where
 * the ground ray starts. Other scripts pause the player or free the cursor through static calls
 * that keep a list of the components holding each request, and release it only when that list
 * empties.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    private Rigidbody rb; // Rigidbody of the player.

    [Header("Camera")]
    public Camera playerCamera; // Player Camera
    public float fov = 60f; // Field of view of the camera
    public bool cameraCanMove = true; // Determine if the camera can move or not (can be initialized from another script with Player.Controller.cameraCanMove = bool)
    [Range(0.01f, 10)]
    public float mouseSensitivity = 2f; // How fast the mouse moves, the higher the value the faster the mouse moves
    public float maxLookAngle = 50f; // Determine how far up and down the camera can move.
    public float lookAtSpeed = 3f; // The speed needed to look at a different direction
    /// <summary>
    /// Searches the scene on every access and returns any Player it finds, unlike Controller, which
    /// holds the registered instance. The static StopMovement and UnlockCursor calls go through
    /// this search.
    /// </summary>
    public static Player Singleton { get { return FindObjectOfType<Player>(); } }
    /// <summary>
    /// Set in OnEnable only when empty, and cleared in OnDisable only by the instance that holds
    /// it.
    /// </summary>
    public static Player Controller { get; private set; } // Current Player GameObject that its script is active
    public bool invertCamera = false; // Invert up and down camera movement
    public bool lockCursor = true; // Hides the cursor and sets it to the middle of the screen
    /// <summary>
    /// Components currently holding the cursor unlocked; the cursor is locked again only when this
    /// list empties.
    /// </summary>
    private List<Component> calledUnlockCursor = new List<Component>();
    public bool crosshair = true; // If the camera has a crosshair
    public GameObject playerCanvas; // Player Canvas GameObject
    private float yaw; // Rotation Y
    private float pitch; // Rotation X
    public bool enableZoom = true; // Determine if you can use the zoom function
    public bool holdToZoom = false; // Determine if you have to hold or press once to trigger the zoom
    public float zoomFOV = 30f; // FOV when zoomed
    private bool isZoomed = false; // Determine if the player is zoomed
    public float zoomStepTime = 5f; // How fast the camera zooms

    [Header("Movement")]
    public bool stopMovement = false; // Stop all movement (if no camera movement as well use playerCanMove boolean)
    /// <summary>
    /// Components currently holding movement stopped; movement resumes only after every one of them
    /// has released it.
    /// </summary>
    private List<Component> calledStopMovement = new List<Component>();
    public bool playerCanMove = true; // Determine if player can move or not.
    [Space(20)]
    public float walkSpeed = 5f; // How fast the player moves while walking
    /// <summary>
    /// Keeps the inspector walk speed so that standing up can restore it after Crouch has
    /// overwritten walkSpeed with crouchSpeed.
    /// </summary>
    private float originalWalkSpeed;
    public float maxVelocityChange = 10f; // Maximum speed the player has
    private bool isWalking = false; // Determine if the player is walking or not
    [Header("Sprint")]
    public bool enableSprint = true;
    public bool unlimitedSprint = false; // Determine if the player always has sprint or not
    public float sprintSpeed = 7f;
    public float sprintDuration = 5f;
    public float sprintCooldown = .5f;
    public float sprintFOV = 80f;
    public float sprintFOVStepTime = 10f;
    public bool canSprint = true;
    private CanvasGroup sprintBarCG;
    [Header("Sprint Bar")]
    public bool useSprintBar = true;
    public bool hideBarWhenFull = true;
    public float sprintBarWidthPercent = .3f;
    public float sprintBarHeightPercent = .015f;
    public bool isSprinting = false;
    /// <summary>
    /// Seconds of sprint left. Update drains and refills it at one per second, and FixedUpdate
    /// allows a sprint only while it is above zero.
    /// </summary>
    private float sprintRemaining;
    private float sprintBarWidth;
    private float sprintBarHeight;
    private bool isSprintCooldown = false;
    /// <summary>
    /// Copy of the starting sprintCooldown, used to reset the countdown, because sprintCooldown
    /// itself is decremented during a cooldown.
    /// </summary>
    private float sprintCooldownReset;
    [Header("Jump")]
    public bool enableJump = true;
    public float jumpPower = 5f;
    public bool isGrounded = false;
    public float groundDetectionDistance = 0.6f;
    public bool isNowGrounded = false; // Determine that the player triggered grounded action once
    [Header("Crouch")]
    public bool enableCrouch = true;
    public bool isHiding;
    public LayerMask hidePlaces;
    public bool isCrouched = false;
    public float crouchHeight = .75f;
    public float crouchSpeed = 2f;
    public float hideCrouchHeight = .3f;
    public float hideRadius = 1f;
    public float crouchSharpness = 1f;
    [Header("Head Bob")]
    public bool enableHeadBob = true;
    public float bobSpeed = 10f;
    public Vector3 bobAmount = new Vector3(.15f, .05f, 0f);
    [Header("Head Movement Rotation")]
    public bool headMovementRotation = true;
    public bool invertHeadRotation = true;
    public float rotationAmount = 20;
    public float rotationSharpness = 5;

    private Vector3 originalScale;
    public Transform joint;
    private Vector3 jointOriginalPos;
    /// <summary>
    /// Phase of the head bob sine wave; it advances while walking and resets to zero when the
    /// player stops.
    /// </summary>
    private float timer = 0;

    [Header("Audio")]
    public FirstPersonAudio firstPersonAudio;

    private float camRotation;

    public event System.Action Grounded; // Action that target the Grounded Event
    public event System.Action Jumped; // When the player jumps
    public event System.Action CrouchStart; // When the player starts crouching
    public event System.Action CrouchEnd; // When the player ends crouching

    void OnEnable()
    {
        if (Controller == null)
        {
            Controller = this;
        }
    }

    void OnDisable()
    {
        if (Controller == this)
        {
            Controller = null;
        }
    }

    // Initializes variables before any Start method is called.
    void Awake()
    {
        // Only the first registered player survives; a second one destroys its own GameObject
        // before touching any fields.
        if (Controller != null)
        {
            Destroy(gameObject);
            return;
        }
        Controller = this;
        // Get the original WalkSpeed
        originalWalkSpeed = walkSpeed;
        // Get the rigidbody component
        rb = GetComponent<Rigidbody>();
        // Update player FOV
        playerCamera.fieldOfView = fov;
        // Set variables to their original scale and joint positions.
        originalScale = transform.localScale;
        jointOriginalPos = joint.localPosition;

        // If the player has unlimited sprint enabled then this following code is irrelevant
        if (!unlimitedSprint)
        {
            // Stamina starts full, so the player can sprint for the whole sprintDuration right
            // away.
            sprintRemaining = sprintDuration;
            sprintCooldownReset = sprintCooldown;
        }

        // Audio is looked up on this object first and then on its children; StopMovement calls
        // StopAllAudio on whatever is found.
        if (firstPersonAudio == null)
        {
            firstPersonAudio = GetComponent<FirstPersonAudio>();
        }

        if (firstPersonAudio == null)
        {
            firstPersonAudio = GetComponentInChildren<FirstPersonAudio>();
        }
    }

    // Sets up some variables and values.
    void Start()
    {
        // Hide and lock the cursor if needed.
        if (lockCursor)
        {
            Cursor.lockState = CursorLockMode.Locked;
        }

        // Takes the first CanvasGroup on this object or its children as the sprint bar, which
        // FixedUpdate fades in and out.
        sprintBarCG = GetComponentInChildren<CanvasGroup>();

        // if sprint bar is used
        if (useSprintBar)
        {
            // get the width and the height of the screen of the game
            float screenWidth = Screen.width;
            float screenHeight = Screen.height;
            // determine the width and height of the bar
            sprintBarWidth = screenWidth * sprintBarWidthPercent;
            sprintBarHeight = screenHeight * sprintBarHeightPercent;
            // hide the bar if needed
            if (hideBarWhenFull)
            {
                sprintBarCG.alpha = 0f;
            }
        }
    }

    // Camera movement, zoom, sprint, jump, crouch and head bob.
    void Update()
    {
        if (cameraCanMove)
        {
            // Yaw is rebuilt from the body's current angle plus this frame's mouse delta. Pitch is
            // accumulated in its own field instead, so the clamp works on a signed angle.
            yaw = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * mouseSensitivity;

        // Determine if the camera should be invert. Default is false.
            if (!invertCamera)
            {
                // Moving the mouse up gives a positive axis value and lowers pitch, which tilts
                // the camera up. With sensitivity 2, an axis value of 1 moves pitch by 2 degrees,
                // and the clamp stops it at plus or minus maxLookAngle.
                pitch -= mouseSensitivity * Input.GetAxis("Mouse Y");
            }
            else
            {
                // Inverted Y
                pitch += mouseSensitivity * Input.GetAxis("Mouse Y");
            }

            // Clamp the camera to prevent it from going too up or down.
            pitch = Mathf.Clamp(pitch, -maxLookAngle, maxLookAngle);

            // Update the camera position and rotation
            transform.localEulerAngles = new Vector3(0, yaw, 0);
            // The body carries the yaw and the camera only the pitch, so the directions that
            // FixedUpdate gets from TransformDirection stay level.
            playerCamera.transform.localEulerAngles = new Vector3(pitch, 0, 0);
        }

        // Enable Zoom (feature)
        if (enableZoom)
        {
            // Changes isZoomed when key is pressed
            // The code for when zoom is toggled by a single press
            if (Input.GetButtonDown("Fire2") && !holdToZoom && !isSprinting)
            {
                // Each Fire2 press flips isZoomed. This toggle, like the hold mode below, is
                // ignored while sprinting.
                if (!isZoomed)
                {
                    isZoomed = true;
                }
                else
                {
                    isZoomed = false;
                }
            }

            // The code for when zoom should be hold to make it work
            if (holdToZoom && !isSprinting)
            {
                // Hold mode reads a separate RightMouse button, and the zoom lasts from its press
                // to its release.
                if (Input.GetButtonDown("RightMouse"))
                {
                    isZoomed = true;
                }
                else if (Input.GetButtonUp("RightMouse"))
                {
                    isZoomed = false;
                }
            }

            // Lerp the camera's fov to tbe zoomed state
            if (isZoomed)
            {
                // The Lerp factor zoomStepTime * deltaTime closes a fixed share of the gap each
                // frame. With 5 and a 0.02 second frame, each frame covers 10 percent of the
                // remaining distance to zoomFOV.
                playerCamera.fieldOfView = Mathf.Lerp(playerCamera.fieldOfView, zoomFOV, zoomStepTime * Time.deltaTime);
            }
        }

        // Changes the camera FOV
        if (!isZoomed && !isSprinting)
        {
            // Returns to the base fov only when neither zoom nor sprint controls the field of
            // view.
            playerCamera.fieldOfView = Mathf.Lerp(playerCamera.fieldOfView, fov, zoomStepTime * Time.deltaTime);
        }

        // if sprint is enabled
        if (enableSprint && canSprint)
        {
            // Sprint effects and stamina run only while canSprint is set. Crouching clears it,
            // which also freezes stamina refill and the cooldown until the player stands.
            if (isSprinting)
            {
                //Trigger FOV effect when sprinting
                isZoomed = false;
                // Sprinting cancels zoom and moves the FOV toward sprintFOV.
                // Lerps the camera FOV to make camera movement much more natural
                playerCamera.fieldOfView = Mathf.Lerp(playerCamera.fieldOfView, sprintFOV, sprintFOVStepTime * Time.deltaTime);

                // Drain sprint remaining while sprinting
                // If unlimited sprint is enabled then this following block is irrelevant
                if (!unlimitedSprint)
                {
                    // With sprintDuration 5, continuous sprinting empties the stamina in about 5
                    // seconds. Then isSprintCooldown blocks new sprints for sprintCooldown
                    // seconds.
                    sprintRemaining -= 1 * Time.deltaTime;
                    // When sprint remaining is 0 or less" stop sprint" and activate "cooldown"
                    if (sprintRemaining <= 0)
                    {
                        isSprinting = false;
                        isSprintCooldown = true;
                    }
                }
            }
            else
            {
                // Refills sprint remaining when not sprinting till to the value of the "Sprint Duration", until sprint remaining reachs max value the player can't start sprinting again
                sprintRemaining = Mathf.Clamp(sprintRemaining += 1 * Time.deltaTime, 0, sprintDuration);
            }

            // When "sprintCooldown" variable is timer is activate start the timer until it reachs the "Sprinting Cooldown" value
            // When it reachs it start again the sprint to refill sprint remaining
            if (isSprintCooldown)
            {
                // Counts the cooldown down from its reset value. It is restored on every frame
                // with no cooldown running, so each cooldown lasts the full sprintCooldown.
                sprintCooldown -= 1 * Time.deltaTime;
                if (sprintCooldown <= 0)
                {
                    isSprintCooldown = false;
                }
            }
            else
            {
                sprintCooldown = sprintCooldownReset;
            }
        }
        // Jump
        if (enableJump && Input.GetButtonDown("Jump") && isGrounded)
        {
            // Jumped fires before the impulse is applied, while isGrounded is still true.
            Jumped?.Invoke();
            Jump();
        }

        // Crouch
        if (enableCrouch)
        {
            // Crouch is held, not toggled. CrouchStart and CrouchEnd fire only on the frames where
            // the held state changes, while Crouch runs every frame to keep easing the scale.
            if (Input.GetButton("Special3"))
            {
                if (!isCrouched)
                {
                    CrouchStart?.Invoke();
                }
                isCrouched = true;
            }
            else
            {
                if (isCrouched)
                {
                    CrouchEnd?.Invoke();
                }
                isCrouched = false;
            }
            Crouch();
        }

        // Refreshes isGrounded each frame for the next jump check and for the ground events.
        CheckGround();
        // Calls HeadBob function
        if (enableHeadBob)
        {
            HeadBob();
        }
    }

    // Movement function
    void FixedUpdate()
    {
        // Gets input and calculates speed from the "Walk Speed" and "Sprint Speed"
        if (playerCanMove)
        {
            // Calculate how fast we should be moving
            Vector3 targetVelocity = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
            if ((targetVelocity.x != 0 || targetVelocity.z != 0) && isGrounded)
            {
                isWalking = true;
            }
            else
            {
                isWalking = false;
            }

            // Both branches work the same way: target speed minus the current rigidbody velocity,
            // with the horizontal parts clamped to maxVelocityChange and the vertical part zeroed,
            // so gravity and jumps stay with the physics engine.
            Vector3 velocityChange;

            // Checks if player is sprinting and if they can sprint based on if they using sprint bar or not.
            if (enableSprint && canSprint && Input.GetButton("Sprint") && sprintRemaining > 0f && !isSprintCooldown)
            {
                // From rest with forward input 1 and sprintSpeed 7, the change is 7 on the forward
                // axis, under the cap of 10. ForceMode.VelocityChange therefore reaches full speed
                // in one step, whatever the mass.
                targetVelocity = transform.TransformDirection(targetVelocity) * sprintSpeed;

                // Apply a force that attempts to reach our target velocity
                Vector3 velocity = rb.velocity;
                velocityChange = (targetVelocity - velocity);
                velocityChange.x = Mathf.Clamp(velocityChange.x, -maxVelocityChange, maxVelocityChange);
                velocityChange.z = Mathf.Clamp(velocityChange.z, -maxVelocityChange, maxVelocityChange);
                velocityChange.y = 0;

                // Player is only moving when valocity change != 0
                // Makes sure fov change only happens during movement
                if (velocityChange.x != 0 || velocityChange.z != 0)
                {
                    // isSprinting is set only when a nonzero change is needed; holding Sprint with
                    // no change leaves the flag as it was.
                    isSprinting = true;
                    if (isCrouched)
                    {
                        Crouch();
                    }

                    if (hideBarWhenFull && !unlimitedSprint)
                    {
                        // Fades the sprint bar in at 5 alpha per second while sprinting.
                        sprintBarCG.alpha += 5 * Time.deltaTime;
                    }
                }
                rb.AddForce(velocityChange, ForceMode.VelocityChange);
            }
            else
            {
                // All movement calculations while sprint is not active

                isSprinting = false;

                // The bar fades out at 3 per second only once stamina has refilled exactly to
                // sprintDuration, which the clamp in Update produces.
                if (hideBarWhenFull && sprintRemaining == sprintDuration)
                {
                    sprintBarCG.alpha -= 3 * Time.deltaTime;
                }

                targetVelocity = transform.TransformDirection(targetVelocity) * walkSpeed;

                // Apply a force that attempts to reach our target velocity
                Vector3 velocity = rb.velocity;
                velocityChange = (targetVelocity - velocity);
                velocityChange.x = Mathf.Clamp(velocityChange.x, -maxVelocityChange, maxVelocityChange);
                velocityChange.z = Mathf.Clamp(velocityChange.z, -maxVelocityChange, maxVelocityChange);
                velocityChange.y = 0;
                rb.AddForce(velocityChange, ForceMode.VelocityChange);
            }
        }
    }

    // Sets isGrounded based on a raycast sent straigth down from the player object.
    private void CheckGround()
    {
        // The ray starts half the current Y scale below the centre, so its start moves with the
        // crouch scale, and it reaches groundDetectionDistance further down.
        Vector3 origin = new Vector3(transform.position.x, transform.position.y - (transform.localScale.y * .5f), transform.position.z);
        Vector3 direction = transform.TransformDirection(Vector3.down);
        float distance = groundDetectionDistance;

        if (Physics.Raycast(origin, direction, out RaycastHit hit, distance))
        {
            Debug.DrawRay(origin, direction * distance, Color.red);
            // Grounded fires, and isNowGrounded is true, only on the first frame of contact after
            // being airborne; later frames on the ground clear isNowGrounded.
            if (!isGrounded)
            {
                Grounded?.Invoke();
                isNowGrounded = true;
            }
            else
            {
                isNowGrounded = false;
            }
            isGrounded = true;
        }
        else
        {
            isNowGrounded = false;
            isGrounded = false;
        }
    }

    // Makes the player character Jump based on "Jump Power" and if it's grounded then reset the isGrounded variable
    private void Jump()
    {
        // Jump
        if (isGrounded)
        {
            // Applies an impulse of jumpPower on the Y axis. isGrounded is cleared at once, so a
            // second press before the next ground check cannot add another impulse.
            rb.AddForce(0f, jumpPower, 0f, ForceMode.Impulse);
            isGrounded = false;
        }

        // When jumping it stops crouch
        if (isCrouched)
        {
            Crouch();
        }
    }

    // Makes the player Crouch by scaling the players y axis a certian amount
    private void Crouch()
    {
        if (isCrouched)
        {
            // Any collider on the hidePlaces layers within hideRadius of the centre counts as a
            // hiding place and selects the lower hideCrouchHeight instead of crouchHeight.
            Collider[] hideColliders = Physics.OverlapSphere(transform.position, hideRadius, hidePlaces);
            // Crouching always blocks sprint; only a successful stand-up restores it.
            canSprint = false;
            if (IsArrayEmpty(hideColliders))
            {
                isHiding = false;
                // Only the Y scale eases toward the crouch height, closing crouchSharpness *
                // deltaTime of the gap per frame; X and Z keep their original values.
                transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(originalScale.x, crouchHeight, originalScale.z), crouchSharpness * Time.deltaTime);
            }
            else
            {
                isHiding = true;
                transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(originalScale.x, hideCrouchHeight, originalScale.z), crouchSharpness * Time.deltaTime);
            }
            walkSpeed = crouchSpeed;
        }
        else
        {
            RaycastHit hit;
            float distance = 3f;
            // Standing up needs 3 units of clear space above the centre, checked against colliders
            // on all layers but not triggers. Under a low ceiling the player keeps the crouch
            // scale, the crouch speed and the sprint lock, even with the key released.
            if (!Physics.Raycast(transform.position, transform.TransformDirection(Vector3.up), out hit, distance, -1, QueryTriggerInteraction.Ignore))
            {
                Debug.DrawRay(transform.position, transform.TransformDirection(Vector3.up) * hit.distance, Color.yellow);
                canSprint = true;
                isHiding = false;
                transform.localScale = Vector3.Lerp(transform.localScale, originalScale, crouchSharpness * Time.deltaTime);
                walkSpeed = originalWalkSpeed;
            }
            else
            {
                Debug.DrawRay(transform.position, transform.TransformDirection(Vector3.up) * hit.distance, Color.yellow);
            }
        }
    }

    // Makes the camera shakes based on where the "Bob Speed" and the "Bot Amount" so it's not the same on the X and Y axis
    private void HeadBob()
    {
        if (isWalking && playerCanMove)
        {
            // Determines head bob sway when looking around
            float rotationAmount = 0;

            if (isSprinting)
            {
                // The bob timer advances at a rate set by the stance: bobSpeed + sprintSpeed when
                // sprinting (17 with the defaults), half of bobSpeed when crouched (5) and
                // bobSpeed otherwise (10).
                timer += Time.deltaTime * (bobSpeed + sprintSpeed);
            }
            else if (isCrouched)
            {
                // Side input rolls the head by up to rotationAmount degrees, halved when crouched;
                // sprinting leaves the roll at zero.
                rotationAmount = Input.GetAxis("Horizontal") * this.rotationAmount * .5f;
                timer += Time.deltaTime * (bobSpeed * .5f);
            }
            else
            {
                rotationAmount = Input.GetAxis("Horizontal") * this.rotationAmount;
                timer += Time.deltaTime * bobSpeed;
            }

            if (invertHeadRotation)
            {
                rotationAmount *= -1;
            }

            Vector3 rotationVector = new Vector3(joint.rotation.eulerAngles.x, joint.rotation.eulerAngles.y, rotationAmount);
            // Only the Z roll changes: the joint keeps its current X and Y and eases in at
            // rotationSharpness. A single sine of the timer then drives all three position axes,
            // so they move in phase, each scaled by bobAmount.
            joint.rotation = Quaternion.Slerp(joint.rotation, Quaternion.Euler(rotationVector), rotationSharpness * Time.deltaTime);
            // Applies calculations to the player camera
            joint.localPosition = new Vector3(jointOriginalPos.x + Mathf.Sin(timer) * bobAmount.x, jointOriginalPos.y + Mathf.Sin(timer) * bobAmount.y, jointOriginalPos.z + Mathf.Sin(timer) * bobAmount.z);
        }
        else
        {
            // Resets when player stops moving
            timer = 0;
            // Eases each axis back toward the joint's rest position at bobSpeed * deltaTime per
            // frame.
            joint.localPosition = new Vector3(Mathf.Lerp(joint.localPosition.x, jointOriginalPos.x, Time.deltaTime * bobSpeed), Mathf.Lerp(joint.localPosition.y, jointOriginalPos.y, Time.deltaTime * bobSpeed), Mathf.Lerp(joint.localPosition.z, jointOriginalPos.z, Time.deltaTime * bobSpeed));
        }
    }

    /// <summary>
    /// Registers the player itself as a movement holder before turning, so input cannot fight the
    /// rotation. Movement returns only once every holder has released it, and that final release
    /// also ends the turn through StopAllCoroutines.
    /// </summary>
    public void LookAt(Transform lookAt)
    {
        StopMovement(true, this);
        StartCoroutine(LookAt(lookAt.position));
    }

    private IEnumerator LookAt(Vector3 position, float speed = 2f)
    {
        Transform point = playerCamera.transform;
        Quaternion targetRotation = Quaternion.LookRotation(position - point.position);

      Vector3 euler = Vector3.zero;
        // Loops until the camera rotation exactly equals the target, which is recomputed every
        // frame from the camera's current position. The camera takes only the pitch and the body
        // only the yaw, each Slerped by speed * deltaTime.
        while (point.rotation != targetRotation)
        {
            targetRotation = Quaternion.LookRotation(position - point.position);
            euler = targetRotation.eulerAngles;

            Vector3 newPointRotation = new Vector3(euler.x, point.rotation.eulerAngles.y, point.rotation.eulerAngles.z);
            Vector3 newPlayerRotation = new Vector3(transform.rotation.eulerAngles.x, euler.y, transform.rotation.eulerAngles.z);
            point.rotation = Quaternion.Slerp(point.rotation, Quaternion.Euler(newPointRotation), speed * Time.deltaTime);
            // Kept in pitch so Update goes on from the turned camera once it moves again.
            pitch = Mathf.DeltaAngle(0, point.localEulerAngles.x);
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(newPlayerRotation), speed * Time.deltaTime);
            yield return null;
        }
   }

    public void ChangeIsHiding(bool hide)
    {
        isHiding = hide;
    }

    /// <summary>
    /// Returns true for a null or zero-length array and false for any array with elements.
    /// </summary>
    private bool IsArrayEmpty(Collider[] array)
    {
        if (array == null || array.Length == 0)
        {
            return true;
        }

        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] != null)
            {
                return false;
            }
        }
        return false;
    }

    /* Calling from another function the stop movment
     * Player.StopMovement(true, this); this will stop movement
     * Player.StopMovement(false, this); this will resume movement
     */
    public static void StopMovement(bool stop, Component component)
    {
        // Goes through the scene search, so nothing happens when no Player exists.
        Singleton?.StopMovement_(stop, component);
    }

    private void StopMovement_(bool stop, Component component)
    {
        // A null component skips the holder list and applies the state at once. Otherwise a
        // repeated stop from the same holder returns early, and a release is applied only once the
        // list is empty.
        if (component != null)
        {
            if (stop)
            {
                if (calledStopMovement.Contains(component))
                {
                    return;
                }
                else
                {
                    calledStopMovement.Add(component);
                }
            }
            else
            {
                if (calledStopMovement.Contains(component))
                {
                    calledStopMovement.Remove(component);
                }
                if (calledStopMovement.Count > 0)
                {
                    return;
                }
            }
        }

        // Stopping makes the rigidbody kinematic, freezes look and movement input, switches off
        // PlayerRaycast and silences player audio. Resuming stops every coroutine on this Player,
        // including a LookAt turn.
        stopMovement = stop;
        rb.isKinematic = stop;
        cameraCanMove = !stop;
        playerCanMove = !stop;
        PlayerRaycast.Instance.Activate(!stop);

        if (stop)
        {
            firstPersonAudio.StopAllAudio();
        }
        else
        {
            StopAllCoroutines();
        }
    }

    public static void UnlockCursor(bool stop, Component component)
    {
        Singleton?.UnlockCursor_(stop, component);
    }

    private void UnlockCursor_(bool stop, Component component)
    {
        // Here stop set to true means unlock. It follows the same holder-list pattern as
        // StopMovement_, except that a release from a component not in the list falls straight
        // through and locks the cursor.
        if (component != null)
        {
            if (stop)
            {
                if (calledUnlockCursor.Contains(component))
                {
                    return;
                }
                else
                {
                    calledUnlockCursor.Add(component);
                }
            }
            else
            {
                if (calledUnlockCursor.Contains(component))
                {
                    calledUnlockCursor.Remove(component);
                    if (calledUnlockCursor.Count == 0)
                    {
                        lockCursor = stop;
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }
        // lockCursor takes the value of stop, so it is true while the cursor is unlocked.
        lockCursor = stop;
        if (stop)
        {
            Cursor.lockState = CursorLockMode.None;
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
        }
    }

    /// <summary>
    /// Draws hideRadius in the editor to show how close a hidePlaces collider must be for crouching
    /// to count as hiding.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, hideRadius);
    }
}
