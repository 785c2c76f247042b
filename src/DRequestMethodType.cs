/// <summary>
/// Request methods GET, PUT, POST and DELETE, numbered 0 through 3.
/// </summary>
public enum DRequestMethodType
{
    GET = 0,
    PUT = 1,
    POST = 2,
    DELETE = 3
}
