/// <summary>
/// Touch routing state for open windows; IsInit turns true once a touch type has been set.
/// </summary>
public class InputManager : BaseComponent<InputManager>
{
    public bool IsInit { get; private set; }
    public UITouchType uiTouchType { get; private set; }

    public void SetUITouch(UITouchType type)
    {
        uiTouchType = type;
        IsInit = true;
    }
}

public enum UITouchType
{
    NoTouch,
    UITouch,
}
