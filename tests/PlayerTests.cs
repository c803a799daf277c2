/*
 * Checks the first-person player rig by holding virtual input and stepping the frame loop, then
 * asserting on transforms, the Rigidbody, the camera and the aim component. Each test builds a
 * fresh rig through Setup, which can add extra scene objects inside the same build. Assertions
 * often rely on per-step rates: turn rate, walk speed and timings are read back after a known
 * number of Engine.Step or Engine.Run steps. Mouse X and other inputs stay held until reset, so
 * later steps inside a test inherit them.
 */
using UnityEngine;
using Xunit;

// The player rig (Rig.Build) driven by held input through the frame loop.
public class PlayerTests : GameTest
{
    /// <summary>
    /// Builds the rig and runs the optional extra callback inside one Engine.Build, so added
    /// colliders exist in the same scene as the player; returns the Player set by the callback.
    /// </summary>
    private static Player Setup(System.Action extra = null)
    {
        Player player = null;
        Engine.Build(() => { player = Rig.Build(); extra?.Invoke(); });
        return player;
    }

    /// <summary>
    /// Makes a standalone box collider on the default layer at a world position, used as targets,
    /// walls, closets and ceilings.
    /// </summary>
    private static Collider Box(string name, Vector3 position, Vector3 size)
    {
        var box = new GameObject(name).AddComponent<BoxCollider>();
        box.transform.position = position;
        box.size = size;
        return box;
    }

    [Fact]
    public void LookTurnsBodyAndPitchesCameraWithinLimits()
    {
        Player p = Setup();
        Transform camera = p.playerCamera.transform;
        // A Mouse X of 10 held for one step is expected to yaw the body by 20 degrees, a factor of
        // two per step.
        Input.SetAxis("Mouse X", 10);
        Engine.Step();
        Assert.Equal(20, p.transform.eulerAngles.y, 2);
        Input.SetAxis("Mouse X", 0);
        // Mouse Y of 1 pitches the camera by -2 degrees per step; DeltaAngle maps the 0..360 local
        // angle into a signed range for the comparison.
        Input.SetAxis("Mouse Y", 1);
        Engine.Step();
        Assert.Equal(-2, Mathf.DeltaAngle(0, camera.localEulerAngles.x), 2);
        // After 51 steps unclamped pitch would reach -102, so the expected -50 shows the pitch
        // limit.
        Engine.Run(50);
        Assert.Equal(-50, Mathf.DeltaAngle(0, camera.localEulerAngles.x), 2);
        // Inverting flips the sign of the pitch change: 60 steps at +2 from -50 would give 70,
        // clamped to the upper limit of 50.
        p.invertCamera = true;
        Engine.Run(60);
        Assert.Equal(50, Mathf.DeltaAngle(0, camera.localEulerAngles.x), 2);
    }

    [Fact]
    public void ZoomTogglesOrHoldsButNotWhileSprinting()
    {
        Player p = Setup();
        Camera camera = p.playerCamera;
        // Fire2 held acts as a toggle: 80 steps zoom to a field of view of 30, and a release then
        // a second press zooms back out to 60.
        Input.SetButton("Fire2", true);
        Engine.Run(80);
        Assert.Equal(30, camera.fieldOfView, 0);
        Input.SetButton("Fire2", false);
        Engine.Step();
        Input.SetButton("Fire2", true);
        Engine.Run(80);
        Assert.Equal(60, camera.fieldOfView, 0);
        // With holdToZoom the RightMouse button zooms only while held.
        p.holdToZoom = true;
        Input.SetButton("RightMouse", true);
        Engine.Run(80);
        Assert.Equal(30, camera.fieldOfView, 0);
        Input.SetButton("RightMouse", false);
        // Sprinting forward widens the view to 80, and holding RightMouse afterwards does not zoom
        // it in.
        Input.SetButton("Sprint", true);
        Input.SetAxis("Vertical", 1);
        Engine.Run(5);
        Input.SetButton("RightMouse", true);
        Engine.Run(20);
        Assert.Equal(80, camera.fieldOfView, 0);
    }

    [Fact]
    public void WalkAndSprintWithStaminaAndBar()
    {
        Player p = Setup();
        var body = p.GetComponent<Rigidbody>();
        var bar = p.GetComponentInChildren<CanvasGroup>();
        // Walk speed is 5, and 15 units covered in 150 steps fixes how long each step is; the
        // player stays grounded on the floor box.
        Input.SetAxis("Vertical", 1);
        Engine.Run(150);
        Assert.Equal(new Vector3(0, 0, 5), body.velocity);
        Assert.Equal(15, p.transform.position.z, 1);
        Assert.True(p.isGrounded);
        // Sprint raises speed to 7 and shows the stamina bar and a wider view of more than 75.
        Input.SetButton("Sprint", true);
        Engine.Run(10);
        Assert.Equal(7, body.velocity.z, 3);
        Assert.True(p.isSprinting && bar.alpha > 0 && p.playerCamera.fieldOfView > 75);
        // Stamina runs out within 255 more steps, dropping back to walk speed while Sprint is
        // still held.
        Engine.Run(255);
        Assert.False(p.isSprinting);
        Assert.Equal(5, body.velocity.z, 3);
        // Releasing Sprint for 300 steps refills stamina and fades the bar out, so a new press
        // sprints again within 2 steps.
        Input.SetButton("Sprint", false);
        Engine.Run(300);
        Assert.True(bar.alpha <= 0);
        Input.SetButton("Sprint", true);
        Engine.Run(2);
        Assert.Equal(7, body.velocity.z, 3);
    }

    [Fact]
    public void GroundedOnceThenJumpUp()
    {
        Player p = Setup();
        // The Grounded event fires once on first landing within 5 steps, not every grounded step.
        int grounded = 0, jumped = 0;
        p.Grounded += () => grounded++;
        p.Jumped += () => jumped++;
        Engine.Run(5);
        Assert.True(p.isGrounded && grounded == 1 && jumped == 0);
        // A jump sets upward velocity to 5 within a single step, starting from a body height of 1.
        Input.SetButton("Jump", true);
        Engine.Step();
        Assert.Equal(5, p.GetComponent<Rigidbody>().velocity.y, 3);
        // Jumped fires once while Jump stays held, and the body rises above 1.9 and leaves the
        // ground.
        Engine.Run(10);
        Assert.Equal(1, jumped);
        Assert.False(p.isGrounded);
        Assert.True(p.transform.position.y > 1.9f);
    }

    [Fact]
    public void CrouchHideAndStandUnlessUnderCeiling()
    {
        Collider closet = null;
        // The closet sits just in front of the player; hidePlaces selects layer 8, which the
        // closet only joins later.
        Player p = Setup(() => closet = Box("Closet", new Vector3(0, 1, 1.2f), Vector3.one));
        p.hidePlaces = 1 << 8;
        Input.SetButton("Special3", true);
        // Crouching outside a hide place scales the body to 0.75 height, slows walking to 2 and
        // blocks sprint.
        Engine.Run(300);
        Assert.Equal(0.75f, p.transform.localScale.y, 2);
        Assert.True(p.walkSpeed == 2 && !p.canSprint && !p.isHiding);
        // Moving the closet onto layer 8 makes the same crouch a hide, shrinking further to 0.3.
        closet.gameObject.layer = 8;
        Engine.Run(300);
        Assert.Equal(0.3f, p.transform.localScale.y, 2);
        Assert.True(p.isHiding);
        // Releasing crouch restores full height, walk speed 5 and sprint.
        Input.SetButton("Special3", false);
        Engine.Run(300);
        Assert.Equal(1, p.transform.localScale.y, 2);
        Assert.True(p.walkSpeed == 5 && p.canSprint && !p.isHiding);
        // With a ceiling overhead, releasing crouch leaves the player crouched and slow.
        Box("Ceiling", new Vector3(0, 2.5f, 0), new Vector3(4, 0.2f, 4));
        Input.SetButton("Special3", true);
        Engine.Run(100);
        Input.SetButton("Special3", false);
        Engine.Run(100);
        Assert.True(p.transform.localScale.y < 0.8f && p.walkSpeed == 2);
    }

    [Fact]
    public void HeadBobsWhileWalkingAndSettles()
    {
        Player p = Setup();
        // One step first so the joint reaches its resting position before it is sampled.
        Engine.Step();
        Vector3 rest = p.joint.localPosition;
        Input.SetAxis("Vertical", 1);
        // Walking moves the camera joint more than 0.05 within 7 steps, and it returns within 1e-3
        // of rest 50 steps after stopping.
        Engine.Run(7);
        Assert.True(Vector3.Distance(rest, p.joint.localPosition) > 0.05f);
        Input.SetAxis("Vertical", 0);
        Engine.Run(50);
        Assert.True(Vector3.Distance(rest, p.joint.localPosition) < 1e-3f);
    }

    [Fact]
    public void HoldsLastUntilTheLastHolderReleases()
    {
        Player p = Setup();
        var body = p.GetComponent<Rigidbody>();
        Engine.Step();
        // Two different components hold movement; the holds are counted per holder.
        Component a = new GameObject("A").transform, b = new GameObject("B").transform;
        Player.StopMovement(true, a);
        Player.StopMovement(true, b);
        // While held the body is kinematic, aiming is off and mouse look is ignored, so yaw stays
        // at 0.
        Input.SetAxis("Mouse X", 10);
        Engine.Step();
        Assert.True(body.isKinematic && !PlayerRaycast.Instance.active);
        Assert.Equal(0, p.transform.eulerAngles.y, 2);
        // Releasing one holder keeps the lock; only the last release frees the body and turns
        // aiming back on.
        Player.StopMovement(false, a);
        Assert.True(body.isKinematic);
        Player.StopMovement(false, b);
        Assert.True(!body.isKinematic && PlayerRaycast.Instance.active);
        Input.SetAxis("Mouse X", 0);

        // Cursor unlocking is counted the same way: it stays unlocked until holder b also
        // releases.
        Player.UnlockCursor(true, a);
        Player.UnlockCursor(true, b);
        Player.UnlockCursor(false, a);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Player.UnlockCursor(false, b);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        // LookAt turns the camera onto a point offset up and sideways, and holds movement while it
        // does.
        Transform camera = p.playerCamera.transform, target = new GameObject("Target").transform;
        target.position = camera.position + new Vector3(3, 2, 3);
        p.LookAt(target);
        Engine.Run(300);
        Assert.True(Vector3.Dot(camera.forward, (target.position - camera.position).normalized) > 0.999f);
        Assert.True(body.isKinematic);
        // LookAt holds with the player itself as holder; releasing that hold leaves the camera
        // still aimed at the target.
        Player.StopMovement(false, p);
        Engine.Step();
        Assert.True(Vector3.Dot(camera.forward, (target.position - camera.position).normalized) > 0.999f);
    }

    [Fact]
    public void AimFindsTheNearestColliderUnderTheCrosshair()
    {
        Collider target = null, wall = null;
        // The target box is straight ahead at eye height: body at 1 plus joint at 0.7 gives 1.7.
        Setup(() => target = Box("Target", new Vector3(0, 1.7f, 2), Vector3.one));
        Engine.Step();
        PlayerRaycast aim = PlayerRaycast.Instance;
        // A max distance of 1 stops short of the box face at 1.5, and a null collider never
        // matches.
        Assert.True(aim.DetectWithRaycast(target) && aim.DetectWithCameraFrustum(target));
        Assert.False(aim.DetectWithRaycast(target, 1) || aim.DetectWithRaycast(null));
        // A mask of layer 3 excludes the target on the default layer; -1 restores all layers.
        aim.layers = 1 << 3;
        Assert.False(aim.DetectWithRaycast(target));
        aim.layers = -1;

        // A wall in front of the target blocks both raycast checks and becomes the nearest hit.
        wall = Box("Wall", new Vector3(0, 1.7f, 1.2f), new Vector3(1, 1, 0.2f));
        Assert.False(aim.DetectWithRaycast(target) || aim.DetectWithRaycastIgnored(target));
        Assert.Equal(wall, aim.GetColliderRaycast());
        // Ignoring the wall twice lets the ignored raycast pass through it; one un-ignore already
        // makes it block again.
        aim.IgnoreDetection(wall);
        aim.IgnoreDetection(wall);
        Assert.True(aim.DetectWithRaycastIgnored(target));
        Assert.Equal(target, aim.GetColliderRaycastIgnored());
        aim.IgnoreDetection(wall, false);
        Assert.Equal(wall, aim.GetColliderRaycastIgnored());
        // A trigger wall is skipped when triggers are ignored, within a distance of 3.
        wall.isTrigger = true;
        Assert.Equal(target, aim.GetColliderRaycastIgnored(3, QueryTriggerInteraction.Ignore));

        // Deactivated aiming detects nothing; the frustum check also fails for a target moved
        // behind the camera.
        aim.Activate(false);
        Assert.False(aim.DetectWithRaycast(wall) || aim.DetectWithCameraFrustum(wall));
        aim.Activate(true);
        target.transform.position = new Vector3(0, 1.7f, -2);
        Assert.False(aim.DetectWithCameraFrustum(target));
    }
}
