/// <summary>
/// Axis-aligned bounds; Expand pushes every edge outward equally, e.g. amount 1 turns x 0..4 into
/// -1..5.
/// </summary>
public struct CameraWindow
{
	public float minX;

	public float maxX;

	public float minY;

	public float maxY;

	public CameraWindow(float minX, float minY, float maxX, float maxY)
	{
		this.minX = minX;
		this.minY = minY;
		this.maxX = maxX;
		this.maxY = maxY;
	}

	public void Expand(float amount)
	{
		minX -= amount;
		minY -= amount;
		maxX += amount;
		maxY += amount;
	}
}
