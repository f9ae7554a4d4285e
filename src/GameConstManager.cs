/// <summary>
/// Window event names and UI layer ids.
/// </summary>
public static class GameConstManager
{
    public static class EventConfig
    {
        public const string OpenWindows = "OpenWindows";
        public const string CloseWindows = "CloseWindows";
    }

    public static class LayerIndex
    {
        public const int UI = 0;
        public const int Top = 1;
    }
}
