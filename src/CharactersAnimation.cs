/*
 * Plays startAnimation on the Animator at Start, taking this object's Animator when none is
 * assigned; PlayAnimation switches states by name.
 */
using UnityEngine;

public class CharactersAnimation : MonoBehaviour
{
    [SerializeField] private Animator animator;

    [SerializeField] private string startAnimation;

    private void Start()
    {
        if (animator == null) animator = GetComponent<Animator>();

        PlayAnimation(startAnimation);
    }

    public void PlayAnimation(string animation)
    {
        animator.Play(animation);
    }
}
