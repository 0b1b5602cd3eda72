/// <summary>
/// Holds the last car and difficulty indices and the multiplayer flag in one instance, created on
/// first access of Instance, whose values last until the process ends.
/// </summary>
public class RetainedUserPicksScript
{
    private static RetainedUserPicksScript _instance = null;
    public static RetainedUserPicksScript Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new RetainedUserPicksScript();
            }
            return _instance;
        }
    }

    private RetainedUserPicksScript() { }

    public int carSelected = 0;
    public int diffSelected = 0;
    public bool multiplayerGame = false;

}
