/// <summary>
/// Single-method contract for anything that can be sampled at a float time.
/// </summary>
public interface ISample
{
	void Sample(float _Time);
}
