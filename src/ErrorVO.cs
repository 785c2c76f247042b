/// <summary>
/// A failed request: the code of an error reply ("code" in a body whose result has success false),
/// the HTTP status of a non-2xx reply, or the BestHTTP request state when no reply came.
/// </summary>
public class ErrorVO
{
    public int code;
}
