namespace Nova
{
    /// <summary>
    /// An event sent through EventMgr; handlers are registered under its name.
    /// </summary>
    public class Event
    {
        public string Name { get; private set; }

        public Event(string name)
        {
            Name = name;
        }
    }
}
