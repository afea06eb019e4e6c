using UnityEngine;

public class animador : MonoBehaviour
{
    public AnimationClip clip;
    public Animation anim;

    // Start is called before the first frame update
    void Start()
    {

        // Loads every clip under the "animak" Resources folder and marks each one legacy so it can
        // be used by the Animation component.
        AnimationClip[] clips = Resources.LoadAll<AnimationClip>("animak");


        Animator anima = this.GetComponent<Animator>();
        foreach (AnimationClip cli in clips)
        {
            clip = cli;
            clip.legacy = true;

            anim = this.gameObject.GetComponent<Animation>();
            anim.AddClip(cli, cli.name);
            anim.wrapMode = WrapMode.Loop;
            anim.playAutomatically = true;
            // Every clip is registered under its own name, but only the clip named "mixamo.com" is
            // played.
            anim.Play("mixamo.com");
        }
        

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
