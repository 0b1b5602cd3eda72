// Stand-in for ClockStone Audio Toolkit's AudioObject: the handle of one playing sound (a pooled
// component in the toolkit; here a plain handle, since no sound is made). It keeps whether it is
// still playing; sounds have no length here, so one plays until stopped or destroyed.
public class AudioObject
{
	internal AudioObject(string audioID)
	{
		this.audioID = audioID;
	}

	public readonly string audioID;

	bool stopped;
	bool destroyed;

	public void Stop()
	{
		stopped = true;
	}

	public void DestroyAudioObject()
	{
		stopped = true;
		destroyed = true;
	}
}
