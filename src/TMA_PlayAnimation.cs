using UnityEngine;

public class TMA_PlayAnimation : TutorialMatchActionBase
{
    public string AnimationId_s { get; set; }

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);

        AnimationId_s = mapping.GetStringAt(0);
    }

    public override void Activate()
    {
        base.Activate();

        // Throws when no animator entry has this id, since Find returns null.
        Animator anim = Controller.Animators.Find(x => x.Id == AnimationId_s).Animator;

        // Trigger animation, since the animators aren't active by default, we need to make sure all triggers are reset before setting.
        anim.ResetTrigger("Play");
        anim.ResetTrigger("Stop");
        anim.SetTrigger("Play");

        MarkActionAsFinished();
    }


}
