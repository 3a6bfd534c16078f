/// <summary>
/// Tracking states: off, ok, recovering and initialising.
/// </summary>
public enum TrackStatus
{
	Off,
	Ok,
	Recovering,
	Init
}
