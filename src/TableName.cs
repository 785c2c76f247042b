/// <summary>
/// Table identifiers numbered from 0 in declared order; ToString yields the member name itself, for
/// example st_quest.
/// </summary>
public enum TableName
    {
        st_enemy_index_1,
        st_enemy_index_2,
        st_enemy_ratio_easy,
        st_enemy_ratio_hard,
        st_quest,
        /// <summary>
        /// The thirteen talking-npc entries, 01 to 13, take values 5 to 17.
        /// </summary>
        st_talking_npc_01,
        st_talking_npc_02,
        st_talking_npc_03,
        st_talking_npc_04,
        st_talking_npc_05,
        st_talking_npc_06,
        st_talking_npc_07,
        st_talking_npc_08,
        st_talking_npc_09,
        st_talking_npc_10,
        st_talking_npc_11,
        st_talking_npc_12,
        st_talking_npc_13,
    }
