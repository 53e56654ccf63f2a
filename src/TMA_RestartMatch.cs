/// <summary>
/// Sets the restart flag and loads the return scene, where the handler sees the flag and reloads
/// the arena.
/// </summary>
public class TMA_RestartMatch : TutorialMatchActionBase
{
    public override void Activate()
    {
        base.Activate();
        MarkActionAsFinished();
        GameManager.Instance.Restart = true;
        GameManager.Instance.GoToReturnFromMatchScene();
    }

}
