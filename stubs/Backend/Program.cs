// Stand-in for the fleet portal's web API (entry point: starts the server and waits).
namespace Backend;

public static class Program
{
	public static async Task Main(string[] args)
	{
		var i = Array.IndexOf(args, "--urls");
		var url = i >= 0 && i + 1 < args.Length ? args[i + 1] : "http://127.0.0.1:5080";
		var app = BackendServer.Start(url);
		Console.WriteLine($"Fleet portal web API stand-in listening on {url}/api/mobile");
		await app.WaitForShutdownAsync();
	}
}
