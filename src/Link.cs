/// <summary>
/// Internal struct holding a HashCode and a Next int as public, mutable fields.
/// </summary>
internal struct Link
{
    public int HashCode;
    public int Next;
}
