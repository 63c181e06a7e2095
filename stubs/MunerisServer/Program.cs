// Stand-in for the Muneris server, run as its own process: dotnet run --project stubs/MunerisServer -- <port>
using System;
using System.Threading;

public static class Program
{
	public static void Main( string[] args )
	{
		int port = args.Length > 0 ? int.Parse( args[0] ) : MunerisServer.DefaultPort;
		MunerisServer.Start( port );
		Console.WriteLine( "Muneris server stand-in listening on http://127.0.0.1:" + port + "/" );
		ManualResetEvent quit = new ManualResetEvent( false );
		Console.CancelKeyPress += ( s, e ) => { e.Cancel = true; quit.Set(); };
		AppDomain.CurrentDomain.ProcessExit += ( s, e ) => quit.Set();
		quit.WaitOne();
		MunerisServer.Stop();
	}
}
