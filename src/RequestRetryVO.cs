/// <summary>
/// A request in flight: count ages it towards the timeout, callBack sends it again.
/// </summary>
public class RequestRetryVO
{
    public bool retryFlag;
    public System.Action callBack;
    public int count;
}
