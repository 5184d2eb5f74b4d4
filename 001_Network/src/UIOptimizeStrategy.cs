public enum UIOptimizeStrategy
{
	/// <summary>
	/// It changes this Attribute only if its usage, it follows it's usage
	/// </summary>
	Follow,
	/// <summary>
	/// Changes this Attribute independent of it's usage, it works in parallel with it's usage.
	/// </summary>
	Parallel
}
