/*
 * A plain holder for one code string, with no behavior.
 */
namespace norsaFen.Shared.Api
{
	public class RequestCodeResponse
	{
		public string Code { get; set; }
	}
}
