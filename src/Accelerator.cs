/*
 * Holding Tab runs game time at timeScale; otherwise time runs at normal speed.
 */
using UnityEngine;

public class Accelerator : MonoBehaviour
{
    [SerializeField] private float timeScale = 3;

    private void Update()
    {
        if (Input.GetKey(KeyCode.Tab)) Time.timeScale = timeScale;
        else Time.timeScale = 1;
    }
}
