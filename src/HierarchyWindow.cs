/// <summary>
/// Console page for the scene hierarchy.
/// </summary>
public class HierarchyWindow : CWindow
{
    public HierarchyWindow(Console win) : base(win)
    {
    }
}
