using UnityEngine;

// The player rig as the House scene holds it; call inside Engine.Build. `at`: where the body stands (default
// (0,1,0), feet on the floor whose top is y 0). Makes "Floor" (1000x0.1x1000 box), "Player" (tag Player;
// Rigidbody, 1x2x1 BoxCollider, FirstPersonAudio, Player) > "Joint" (y 0.7) > "Camera" (tag MainCamera; Camera,
// PlayerRaycast on all layers), "SprintBar" (CanvasGroup) under the body, and "PlayerCanvas". Returns the Player.
public static class Rig
{
    public static Player Build(Vector3? at = null)
    {
        var floor = new GameObject("Floor", typeof(BoxCollider));
        floor.transform.position = new Vector3(0, -0.05f, 0);
        floor.GetComponent<BoxCollider>().size = new Vector3(1000, 0.1f, 1000);
        var body = new GameObject("Player", typeof(Rigidbody), typeof(BoxCollider), typeof(FirstPersonAudio)) { tag = "Player" };
        body.transform.position = at ?? Vector3.up;
        body.GetComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        Transform joint = Child("Joint", body.transform, new Vector3(0, 0.7f, 0));
        Transform camera = Child("Camera", joint, Vector3.zero, typeof(Camera), typeof(PlayerRaycast));
        camera.tag = "MainCamera";
        camera.GetComponent<PlayerRaycast>().layers = -1;
        Child("SprintBar", body.transform, Vector3.zero, typeof(CanvasGroup));
        var player = body.AddComponent<Player>();
        player.playerCamera = camera.GetComponent<Camera>();
        player.joint = joint;
        player.playerCanvas = new GameObject("PlayerCanvas");
        return player;
    }

    private static Transform Child(string name, Transform parent, Vector3 localPosition, params System.Type[] types)
    {
        Transform t = new GameObject(name, types).transform;
        t.SetParent(parent, false);
        t.localPosition = localPosition;
        return t;
    }
}
