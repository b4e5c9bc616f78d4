/*
 * A SQLite async connection that keeps its file path, plus one settable shared instance.
 */
using SQLite;
using norsaFen.Shared.Api;
using Newtonsoft.Json;

namespace norsaFen.Shared.Data
{
	public class Database : SQLiteAsyncConnection
	{
		public static Database MainDb { get; set; }

		public Database(string file) : base(file, true)
		{
			File = file;
		}

		public string File { get; }
	}
}
