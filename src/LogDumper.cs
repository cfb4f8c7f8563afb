/// <summary>
/// Log dumping helper of the console's command page; it keeps the console it belongs to.
/// </summary>
public class LogDumper
{
    private Console _console;

    public LogDumper(Console win)
    {
        _console = win;
    }
}
