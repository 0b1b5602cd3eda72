/// <summary>
/// An int kept in memory only in masked form, so a memory scanner cannot find the plain value.
/// The mask is fixed per instance and the masked value is one field, so reads from another thread
/// always see a whole value.
/// </summary>
public class SafeInt
{
	private static readonly System.Random maskSource = new System.Random();

	private readonly int mask;
	private int maskedValue;

	public SafeInt(int value)
	{
		lock (maskSource)
		{
			mask = maskSource.Next(int.MinValue, int.MaxValue);
		}
		SetValue(value);
	}

	public int GetValue()
	{
		return maskedValue ^ mask;
	}

	public void SetValue(int value)
	{
		maskedValue = value ^ mask;
	}
}
