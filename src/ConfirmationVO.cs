/// <summary>
/// What a confirmation dialog shows, e.g. the retry prompt: its id, title, message, whether it
/// can be cancelled, its button count and the confirm button's label.
/// </summary>
public class ConfirmationVO
{
    public string id;
    public string title;
    public string message;
    public bool cancelable;
    public uint buttonCount;
    public string confirmLabel;

    public ConfirmationVO(string id, string title, string message, bool cancelable, uint buttonCount, string confirmLabel)
    {
        this.id = id;
        this.title = title;
        this.message = message;
        this.cancelable = cancelable;
        this.buttonCount = buttonCount;
        this.confirmLabel = confirmLabel;
    }
}
