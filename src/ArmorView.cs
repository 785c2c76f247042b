/// <summary>
/// One armour icon in a health row; it only shows.
/// </summary>
public class ArmorView : BaseView
{
}
