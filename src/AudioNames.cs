/// <summary>
/// Names of the UI sounds played through AudioManager.
/// </summary>
public static class AudioNames
{
    public const string UI_COMMON_CHECK = "app_check";
}
