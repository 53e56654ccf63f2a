/// <summary>
/// One action of a tutorial match step (the TMA_* classes). TutorialMatchController creates it by
/// class name, calls Initialize with the step's serialized fields, then Activate, and moves on to
/// the next action once Finished is set.
/// </summary>
public class TutorialMatchActionBase
{
    public TutorialMatchController Controller { get; private set; }

    public bool Finished { get; set; }

    public virtual void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        Controller = controller;
        Finished = false;
    }

    public virtual void Activate()
    {
    }

    protected void MarkActionAsFinished()
    {
        Finished = true;
    }

    /// <summary>
    /// Serialized player indexes are slot numbers: 0 is Player1, 1 is Player2.
    /// </summary>
    protected PlayerSlot GetPlayerSlotForIndex(int index)
    {
        return (PlayerSlot)index;
    }
}
