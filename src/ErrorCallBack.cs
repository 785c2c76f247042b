/// <summary>
/// Callback signature that takes an ErrorVO and returns nothing.
/// </summary>
public delegate void ErrorCallBack(ErrorVO vo);
