using System;

/// <summary>
/// One UINotify message: the event name and its values in the order they were sent. No handler
/// reads a sender or a callback, so they are not kept.
/// </summary>
public class NotificationData
{
    public UIEvent Name { get; private set; }
    public object[] Data { get; private set; }

    public NotificationData(UIEvent name, object[] data)
    {
        Name = name;
        Data = data;
    }

    public NotificationData(UIEvent name, object[] data, object sender) : this(name, data)
    {
    }

    public NotificationData(UIEvent name, object[] data, Action<object> callBack) : this(name, data)
    {
    }
}
