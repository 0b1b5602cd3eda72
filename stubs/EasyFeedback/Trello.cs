// Stand-in for Easy Feedback's EasyFeedback.APIs board types Board, Label and List: only the element
// types the collections in src/LordeNor/Declarations.cs name. Compile only.
namespace EasyFeedback.APIs
{
	[System.Serializable]
	public class Board
	{
	}

	[System.Serializable]
	public class Label
	{
	}

	[System.Serializable]
	public class List
	{
	}
}
