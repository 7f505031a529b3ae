using UnityEngine;

/// <summary>
/// Passes triggers and the Speed value to the Animator on this object.
/// </summary>
public class AnimationTestScript : MonoBehaviour {
    public enum TriggerType { Move, Jump, Hit, Crouch };

    public float Speed;

    private Animator anim;

    public void SetTrigger(TriggerType type)
    {
        // The enum name is the trigger name, so renaming a member needs the matching Animator
        // parameter.
        anim.SetTrigger(type.ToString());
    }

	// Use this for initialization
	void Start () {
        anim = GetComponent<Animator>();
	}

	// Update is called once per frame
	void Update () {
        anim.SetFloat("Speed", Speed);
	}
}
