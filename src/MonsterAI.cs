/*
 * Places a monster at one of several configured spots and attacks the player when provoked. Each
 * Update, Detection counts down how long the player may look at it, showing flickering warnings
 * and a tense sound meanwhile. Move then relocates the monster to the nearest spot outside the
 * camera view whenever its current spot loses line of sight to the player. Looking too long,
 * touching it for touchToleranceTime seconds, or hitting it with a recently held item calls
 * Attack. Attack sets the flag that freezes Update and runs a charge, jumpscare, screen effect,
 * fade and scene reload.
 */
using BrewedInk.CRT;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MonsterAI : MonoBehaviour
{
    [Header("Monster")]
    [SerializeField] private Transform monster;
    [SerializeField] private Animator animator;
    [SerializeField] private Collider monsterCollider;
    /// <summary>
    /// Set once by Attack and never cleared in this class; the scene reload ends the attack.
    /// </summary>
    private bool attacking;

    [Space(15)]
    [SerializeField] private string sceneToLoad = "House";
    /// <summary>
    /// Spots at this distance from the player or closer are never chosen.
    /// </summary>
    [SerializeField] private float minDistanceFromPlayer = 2;
    public float animationDuration = 0.5f;

    [Header("Transforms")]
    [SerializeField] private MonsterPos[] transforms;
    private MonsterPos currentTransform;

    /// <summary>
    /// Resolved in Start into messages; entries arrive asynchronously in completion order, and a
    /// failed lookup adds an empty string.
    /// </summary>
    public string[] messagesLocalizationKeys = new string[] { "warning_1", "warning_2", "warning_3", "warning_4", "warning_5" };
    private List<string> messages = new List<string>();

    [Header("Settings")]
    [SerializeField] private float lookToleranceTime = 2;
    /// <summary>
    /// Example with 2 and 1: looking for 1.5 s leaves 0.5 s; looking away for under 1 s keeps that
    /// 0.5 s, while a full second away refills it to 2.
    /// </summary>
    [SerializeField] private float lookToleranceResetTime = 1;
    [SerializeField] private float touchToleranceTime = 2;
    [Header("Audio")]
    [SerializeField] private string lookMonsterSound = "Tense Violin";
    [SerializeField] private string jumpscareSound = "Jumpscare";

    [Space(15)]
    [SerializeField] private float lookAtSpeed = 5;

    [Header("Canvas")]
    [SerializeField] private Canvas canvas;
    public TMP_Text[] warningTexts;
    public RectTransform canvasRect;
    private Coroutine warningCoroutine;

    /// <summary>
    /// Each starts full and counts down toward an attack or a reset.
    /// </summary>
    private float lookToleranceTimer, lookToleranceResetTimer, touchToleranceTimer;

    private void Start()
    {
        if (monster == null)
        {
            monster = transform;
        }

        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        if (monsterCollider == null)
        {
            monsterCollider = GetComponent<Collider>();
        }

        lookToleranceTimer = lookToleranceTime;
        lookToleranceResetTimer = lookToleranceResetTime;
        touchToleranceTimer = touchToleranceTime;

        foreach (string messageKey in messagesLocalizationKeys)
        {
            LocalizationCustom.GetString("Extra", messageKey, localizedText =>
            {
                messages.Add(localizedText);
            });
        }
    }

    private void Update()
    {
        if (attacking)
        {
            return;
        }

        Detection();

        Move();

        // Move sets currentTransform first; it stays null only while every spot is in view.
        if (currentTransform != null && currentTransform.lookAtPlayer)
        {
            Vector3 lookDirection = Player.Controller.transform.position - monster.position;
            // Zeroing y limits the turn to yaw; the zero check skips LookRotation when the player
            // stands straight above or below.
            lookDirection.y = 0;

            if (lookDirection != Vector3.zero)
            {
                Quaternion lookRotation = Quaternion.LookRotation(lookDirection);
                transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * lookAtSpeed);
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.TryGetComponent(out Item item))
        {
            // wasHold stays true for a grace period after release, so a thrown item also triggers
            // the attack.
            if (item.wasHold)
            {
                Attack();
            }
        }
    }

    private void OnCollisionStay(Collision collision)
    {
        if (collision.collider.gameObject.tag == "Player")
        {
            touchToleranceTimer -= Time.deltaTime;

            // Attack runs once; later stay frames find it already attacking.
            if (touchToleranceTimer <= 0)
            {
                Attack();
            }
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (collision.collider.gameObject.tag == "Player")
        {
            // Leaving contact refills the whole touch budget, so touching must be continuous to
            // trigger an attack.
            touchToleranceTimer = touchToleranceTime;
        }
    }

    private void Detection()
    {
        // The range argument of 10000 lets looking count from far away.
        if (PlayerRaycast.Instance.DetectWithRaycast(monsterCollider, 10000))
        {
            if (lookToleranceTimer > 0)
            {
                AudioManager.Instance.PlaySoundLooped(lookMonsterSound, this);

                // The null check starts the warning coroutine only once per stretch of looking;
                // FinishWarningAnimation clears the handle.
                if (warningCoroutine == null)
                {
                    warningCoroutine = StartCoroutine(WarningAnimation());
                }

                lookToleranceTimer -= Time.deltaTime;
                // Every frame of looking refills the reset timer, so the look budget refills only
                // after lookToleranceResetTime seconds of looking away without a break.
                lookToleranceResetTimer = lookToleranceResetTime;
            }
            else
            {
                AudioManager.Instance.StopSound(lookMonsterSound, this);

                Attack();

                FinishWarningAnimation();
            }
        }
        else
        {
            if (lookToleranceResetTimer > 0)
            {
                lookToleranceResetTimer -= Time.deltaTime;
            }
            else
            {
                lookToleranceTimer = lookToleranceTime;
            }

            // Runs every frame the player isn't looking, so the warnings and sound stop as soon as
            // the gaze leaves.
            FinishWarningAnimation();

            AudioManager.Instance.StopSound(lookMonsterSound, this);
        }
    }

    private void Attack()
    {
        // The guard makes repeated triggers from collisions or detection in later frames do
        // nothing.
        if (attacking) return;
        attacking = true;

        StartCoroutine(AttackAnimation());
    }

    private IEnumerator AttackAnimation()
    {
        // Pausing and player movement are disabled before the charge, and nothing here turns them
        // back on before the scene reload.
        PauseMenu.Instance.disablePause = true;

        Player.StopMovement(true, this);

        Transform target = Player.Controller.transform;
        if (target == null)
        {
            Debug.LogError("There is no player component in the scene.");
            yield break;
        }

        // Captured once at the player's position and the monster's height, so the charge heads for
        // where the player stood when the attack began.
        Vector3 targetPosition = new Vector3(target.position.x, monster.position.y, target.position.z);

        Vector2 target2d = new Vector2(targetPosition.x, targetPosition.z);
        Vector2 monster2d = new Vector2(monster.position.x, monster.position.z);

        AudioManager.Instance.PlaySound(jumpscareSound);

        // Moves 30 units per second until within 1 unit on the XZ plane; e.g. from 12 units away
        // this takes about 0.37 s.
        while (Vector2.Distance(target2d, monster2d) > 1)
        {
            monster.position = Vector3.MoveTowards(monster.position, targetPosition, 30 * Time.deltaTime);
            target2d = new Vector2(targetPosition.x, targetPosition.z);
            monster2d = new Vector2(monster.position.x, monster.position.z);

            yield return null;
        }

        animator.Play("Jumpscare");

        // For 5 seconds the CRT settings ease toward their targets at a rate of 10*deltaTime per
        // frame; the int casts truncate the color-channel counts at each step.
        float time = 5f;
        // The loop dereferences this every frame, so the scene needs a CRTCameraBehaviour.
        CRTCameraBehaviour cameraBehaviour = FindObjectOfType<CRTCameraBehaviour>();
        while (time > 0)
        {
            time -= Time.deltaTime;

            cameraBehaviour.data.colorScans.greenChannelMultiplier = Mathf.Lerp(cameraBehaviour.data.colorScans.greenChannelMultiplier, 0, 10 * Time.deltaTime);
            cameraBehaviour.data.colorScans.redBlueChannelMultiplier = Mathf.Lerp(cameraBehaviour.data.colorScans.redBlueChannelMultiplier, 0.5f, 10 * Time.deltaTime);
            cameraBehaviour.data.maxColorChannels.red = (int)Mathf.Lerp(cameraBehaviour.data.maxColorChannels.red, 5, 10 * Time.deltaTime);
            cameraBehaviour.data.maxColorChannels.green = (int)Mathf.Lerp(cameraBehaviour.data.maxColorChannels.green, 5, 10 * Time.deltaTime);
            cameraBehaviour.data.vignette = Mathf.Lerp(cameraBehaviour.data.vignette, 1, 10 * Time.deltaTime);

            yield return null;
        }

        FadeScreen.FadeToBlack();

        // Three more seconds pass after the fade starts, so about 8 s follow the monster's arrival
        // before the reload.
        yield return new WaitForSeconds(3);

        Debug.Log("Yuo ar ded.");
        // Records the death in the key the main menu resets to 1.
        PlayerPrefs.SetInt("Respawned", 0);
        SceneManager.LoadScene(sceneToLoad);
    }

    private void Move()
    {
        // The monster stays put as long as its current spot still sees the player; otherwise it
        // picks a new spot.
        if (currentTransform == null || !IsPlayerDetected(currentTransform.transform))
        {
            List<Transform> exceptions = new List<Transform>();
            MonsterPos target = NearestTransform(exceptions);

            // Spots whose collider lies in the camera frustum are excluded one at a time and the
            // next nearest is tried, so relocation happens out of view; each spot's transform is
            // expected to carry a Collider for this test.
            while (target != null && PlayerRaycast.Instance.DetectWithCameraFrustum(target.transform.GetComponent<Collider>(), 1000))
            {
                exceptions.Add(target.transform);
                target = NearestTransform(exceptions);
            }

            // With every spot in view the monster stays where it is.
            if (target == null) return;

            currentTransform = target;

            monster.position = currentTransform.transform.position;
            monster.rotation = currentTransform.transform.rotation;
            animator.Play(target.animation);
        }
    }

    private bool IsPlayerDetected(Transform origin)
    {
        if (origin == null)
        {
            return false;
        }

        // Casts 50 rays from heights 0 to 4.9 units above origin in steps of 0.1, each aimed at
        // the player's position; the first ray whose nearest hit is tagged Player reports
        // detection.
        for (int i = 0; i < 50; i++)
        {
            Vector3 detectionPos = new Vector3(origin.position.x, origin.position.y + (i * 0.1f), origin.position.z);

            RaycastHit hit;
            Vector3 rayDirection = Player.Controller.transform.position - detectionPos;
            if (Physics.Raycast(new Ray(detectionPos, rayDirection), out hit))
            {
                if (hit.collider.tag == "Player")
                {
                    return true;
                }
            }
        }

        return false;
    }

    private MonsterPos NearestTransform(List<Transform> exceptions)
    {
        // Starting at 1000 ignores spots 1000 units or more from the player.
        float distance = 1000;

        MonsterPos result = null;
        foreach (MonsterPos monsterTransform in transforms)
        {
            if (!exceptions.Contains(monsterTransform.transform))
            {
                float dis = Vector3.Distance(Player.Controller.transform.position, monsterTransform.transform.position);
                // Example with minDistanceFromPlayer 2 and spots at 1.5, 4 and 7: 1.5 is too
                // close, so 4 wins; if 4 is in view, Move excludes it and 7 is chosen.
                if (dis < distance && dis > minDistanceFromPlayer)
                {
                    distance = dis;
                    result = monsterTransform;
                }
            }
        }

        if (result == null)
        {
            Debug.LogError("There is no transform near the player in the transforms given.");
        }

        return result;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;

        foreach (MonsterPos monsterTransform in transforms)
        {
            // Each sphere has the minimum-distance radius around its spot; a player standing
            // inside a sphere rules that spot out.
            Gizmos.DrawWireSphere(monsterTransform.transform.position, minDistanceFromPlayer);
        }
    }

    private void FinishWarningAnimation()
    {
        if (warningCoroutine != null)
        {
            StopCoroutine(warningCoroutine);
        }
        // Clearing the handle lets Detection start a fresh warning the next time the player looks.
        warningCoroutine = null;

        canvas.enabled = false;
    }

    private IEnumerator WarningAnimation()
    {
        canvas.enabled = true;

        // The keys are the text objects, so a text listed twice in warningTexts would make Add
        // throw.
        Dictionary<TMP_Text, string> pairs = new();

        for (int i = 0; i < warningTexts.Length; i++)
        {
            // Each text gets a random loaded message, so the same message can appear on several
            // texts.
            string message = messages[UnityEngine.Random.Range(0, messages.Count)];
            warningTexts[i].text = message;
            warningTexts[i].color = Color.red;
            warningTexts[i].transform.localScale = Vector3.one;

            pairs.Add(warningTexts[i], message);
        }

        while (true)
        {
            foreach (TMP_Text key in pairs.Keys)
            {
                // Positions are random within the canvas rect, centered on its middle, e.g. a rect
                // 1920 wide gives x from -960 to 960.
                Vector2 randomPosition = new Vector2(UnityEngine.Random.Range(0, canvasRect.rect.width) - canvasRect.rect.width / 2, UnityEngine.Random.Range(0, canvasRect.rect.height) - canvasRect.rect.height / 2);
                key.rectTransform.anchoredPosition = randomPosition;

                float scale = UnityEngine.Random.Range(0.8f, 1.5f);
                key.transform.localScale = Vector3.one * scale;

                float alpha = UnityEngine.Random.Range(0.5f, 1f);
                key.color = new Color(1, 0, 0, alpha);
            }

            // The texts are reshuffled 20 times a second until FinishWarningAnimation stops the
            // loop.
            yield return new WaitForSeconds(0.05f);
        }
    }

    [System.Serializable]
    public class MonsterPos
    {
        public Transform transform;
        public string animation = "Idle";
        public bool lookAtPlayer = true;
    }
}
