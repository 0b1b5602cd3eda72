// Stand-in for Stan's Assets' SA.Common.Models.Result: the outcome of a service call.
namespace SA.Common.Models
{
	public class Result
	{
		public Result(bool succeeded)
		{
			IsSucceeded = succeeded;
		}

		public bool IsSucceeded { get; private set; }
	}
}
