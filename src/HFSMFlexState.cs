/// <summary>
/// Builds a state's enter, execute and exit behaviour from multicast delegates. Each list starts
/// with the class's own Enter, Execute or Exit, the Add methods append more handlers, and the
/// IHFSMState triggers call the whole list in order.
/// </summary>
public class HFSMFlexState: HFSMState, IHFSMState
{
    public HFSMFlexState()
    {
        // Virtual dispatch binds any subclass override here, so that override runs first.
        EnterList = Enter;
        ExecuteList = Execute;
        ExitList = Exit;
    }

    public override void RegisterTransit()
    { }

    //-------- IHFSMState -----------

    void IHFSMState.TriggerEnter()
    {
        EnterList();
    }

    void IHFSMState.TriggerExecute()
    {
        ExecuteList();
    }

    void IHFSMState.TriggerExit()
    {
        ExitList();
    }

    public delegate void EnterHandler();

    public delegate void ExecuteHandler();

    public delegate void ExitHandler();

    public EnterHandler EnterList;
    public ExecuteHandler ExecuteList;
    public ExitHandler ExitList;

    public void AddEnter(EnterHandler handler)
    {
        EnterList += handler;
    }

    public void AddExecute(ExecuteHandler handler)
    {
        ExecuteList += handler;
    }

    public void AddExit(ExitHandler handler)
    {
        ExitList += handler;
    }

}
