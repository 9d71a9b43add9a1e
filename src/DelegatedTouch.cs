/// <summary>
/// Receives handed-over touches via begin, end, outside-end and cancel calls, plus gating and
/// swallow queries.
/// </summary>
public interface DelegatedTouch
{
	bool ShouldEvaluateTouch();

	bool BeginTouch(IronTouch touch);

	void EndTouch(IronTouch touch);

	void EndTouchOutsideBounds(IronTouch touch);

	void EndTouchCanceled(IronTouch touch);

	bool SwallowTouches();
}
