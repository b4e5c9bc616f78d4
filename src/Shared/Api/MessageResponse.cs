/*
 * A plain holder for one message string, with no behavior.
 */
using Newtonsoft.Json;

namespace norsaFen.Shared.Api
{
	public class MessageResponse
	{
		public string Message { get; set; }
	}
}
