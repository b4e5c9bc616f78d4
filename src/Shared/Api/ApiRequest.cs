using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace norsaFen.Shared.Api
{
	/// <summary>
	/// Represents an API request.
	/// </summary>
	public class ApiRequest
	{
		/// <summary>
		/// Defaults to GET with no parameters and no body. A null Body sends no content.
		/// </summary>
		public ApiRequest(string route)
		{
			this.Route = route;
			this.Method = "GET";
            this.Parameters = new Dictionary<string, object>();
		}

		public Dictionary<string, object> Parameters { get; }

		/// <summary>
		/// Gets the target route.
		/// </summary>
		public string Route { get; }

		/// <summary>
		/// Gets or sets the request method.
		/// </summary>
		public string Method { get; set; }

		/// <summary>
		/// Gets or sets the post body.
		/// </summary>
		public object Body { get; set; }
	}
}
