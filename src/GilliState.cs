/// <summary>
/// The phases of one strike, in the order they run. GilliPlayer compares them with &lt; and &gt;.
/// </summary>
public enum GilliState
{
	Ready,
	OnHitGround,
	OnAir,
	PerfectTime,
	Hit,
	Missed,
	Complete,
	ShowMessage
}

/// <summary>
/// What became of the swing. SetOutState takes Catch and GilliMissing as ints and casts them back.
/// </summary>
public enum GilliHitState
{
	Idle,
	TriedToHit,
	Hit,
	Catch = 3,
	GilliMissing = 4
}
