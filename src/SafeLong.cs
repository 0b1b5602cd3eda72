/// <summary>
/// A long kept in memory only in masked form, so a memory scanner cannot find the plain value.
/// It is a struct, so a field that was never assigned reads as 0. Being a struct, it must be
/// changed through the field itself, not through a copy.
/// </summary>
public struct SafeLong
{
	private static readonly System.Random maskSource = new System.Random();

	private long mask;
	private long maskedValue;

	public SafeLong(long value)
	{
		lock (maskSource)
		{
			mask = ((long)maskSource.Next() << 32) ^ (uint)maskSource.Next();
		}
		maskedValue = value ^ mask;
	}

	public long GetValue()
	{
		return maskedValue ^ mask;
	}

	public void SetValue(long value)
	{
		maskedValue = value ^ mask;
	}
}
