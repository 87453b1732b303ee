/*
 * Plays an intro clip on the Animation component when the object starts. Stop plays an outro clip
 * and turns off emission on every child particle system. The object is then destroyed right away
 * if no outro can play, or later from Update once the outro is over.
 */
using UnityEngine;

public class BoostAnimationController : MonoBehaviour 
{
    public Animation Target;

    public AnimationClip IntroAnim;
    public AnimationClip OutroAnim;
    public GameObject OutroParticleFX;

    /// <summary>
    /// While set, Update waits for the outro clip to stop or reach its length and then destroys
    /// this object.
    /// </summary>
    private bool _isPlayingOutro = false;

    private void Start()
    {
        if (Target == null)
        {
            Target = GetComponent<Animation>();
            if (Target == null)
            {
                // With no Animation component the behaviour disables itself, so Update never runs;
                // Stop still works because PlayClip checks Target for null.
                enabled = false;
                return;
            }
        }

        // The indexer returns null for a clip that isn't registered on the Animation component, so
        // only a registered intro clip is played.
        if (IntroAnim != null && Target[IntroAnim.name] != null)
        {
            Target.Play(IntroAnim.name);
        }
    }

    public void Stop()
    {
        _isPlayingOutro = PlayClip(OutroAnim);
        
        var particleSystems = GetComponentsInChildren<ParticleSystem>();
        foreach (var system in particleSystems)
        {
            system.enableEmission = false;
        }

        // PlayClip returned false (no clip, no Animation, or clip not registered), so there is
        // nothing to wait for and the object is destroyed at once.
        if (!_isPlayingOutro)
        {
            Cleanup();
        }
    }
    
    private void Cleanup()
    {
        Destroy(gameObject);
    }

    void Update()
    {
        if (_isPlayingOutro)
        {
            AnimationState animState = Target[OutroAnim.name];

            if (OutroParticleFX)
            {
                OutroParticleFX.SetActive(true);
            }
            
            // Either test ends the wait: the clip has stopped playing, or its state time has
            // reached the clip length, which also covers a looping clip that never stops by
            // itself.
            if (!Target.IsPlaying(OutroAnim.name) || animState.time >= OutroAnim.length)
            {
                Cleanup();
            }
        }
    }

    private bool PlayClip(AnimationClip clip)
    {
        if (Target != null &&
            clip != null &&
            Target[clip.name] != null)
        {
            Target.Play(clip.name);
            return true;
        }
        return false;
    }
}
