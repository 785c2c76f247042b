/// <summary>
/// Global event ids, holding only ChangeHp at 1, so 0 matches no member.
/// </summary>
public	enum GlobalEvents
	{
            ChangeHp = 1,
	}
