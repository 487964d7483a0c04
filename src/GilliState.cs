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
/// What became of the swing. SetOutState casts 3 (Catch) and 4 (GilliMissing) to this type.
/// </summary>
public enum GilliHitState
{
	Idle,
	TriedToHit,
	Hit,
	Catch = 3,
	GilliMissing = 4
}
