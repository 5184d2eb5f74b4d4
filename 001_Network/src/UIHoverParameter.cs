/// <summary>
/// Hover parameter sources: ZERO, ONE, PHASE, ONE_MINUS_PHASE and their DOUBLE variants.
/// </summary>
public enum UIHoverParameter
{
	ZERO,
	ONE,
	PHASE,
	ONE_MINUS_PHASE,
	PHASE_DOUBLE,
	ONE_MINUS_PHASE_DOUBLE
}
