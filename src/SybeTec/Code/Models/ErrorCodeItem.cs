/*
 * Holds one error code string together with its tip text.
 */
namespace SybeTec.Code.Models
{
	public class ErrorCodeItem
	{
		public string code
		{
			get;
			set;
		}

		public string tip
		{
			get;
			set;
		}
	}
}
