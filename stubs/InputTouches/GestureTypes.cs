// Stand-in for Input.Touches' gesture event types SwipeInfo, Tap, ChargedInfo and DragInfo (only
// parameters of the game's empty handlers, so no members).
public class SwipeInfo
{
}

public class Tap
{
}

public class ChargedInfo
{
}

public class DragInfo
{
}
