/// <summary>
/// Console page for debug keys; it shares the command page's commands.
/// </summary>
public class DebugKeyWindow : CWindow
{
    private CommandWindow _cmdWindow;

    public DebugKeyWindow(Console win, CommandWindow cmd) : base(win)
    {
        _cmdWindow = cmd;
    }
}
