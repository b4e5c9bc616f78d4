using System;
using System.IO;
using System.Threading.Tasks;
using norsaFen.Shared.Data;
using norsaFen.Shared.Runtime;

namespace norsaFen.Shared.Actions
{
	public static class BootStrapper
	{
		public const string MainDbFilename = "main.db";

		/// <summary>
		/// Copies the bundled database into the personal folder unless a copy is already there, opens it,
		/// restores the stored session and loads the partner categories.
		/// </summary>
		public static async Task ExecuteAsync(Stream mainDb)
		{
			var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), MainDbFilename);
			if (!File.Exists(path))
			{
				using (var file = File.Create(path))
					await mainDb.CopyToAsync(file).ConfigureAwait(false);
			}

			Database.MainDb = new Database(path);
			Session.Current = new Session(SessionData.RestoreSessionDataFromFile());
			await Store.Instance.LoadCategoriesAsync().ConfigureAwait(false);
		}
	}
}
