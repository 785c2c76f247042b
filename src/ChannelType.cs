/// <summary>
/// Channel values; Oppo is set to 1, so HuaWei ends at 6 and no member takes 0.
/// </summary>
public enum ChannelType
{
        ChannelType_Nothing = -1,

        ChannelType_Oppo = 1,
        ChannelType_Vivo,
        ChannelType_Mi,
        ChannelType_Meta,
        ChannelType_Pangle,
        ChannelType_HuaWei,
}
