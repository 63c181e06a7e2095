using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Starts the game as the host does, in a fresh saves folder, with the stand-in servers on free ports.</summary>
	public static class TestGame
	{
		public static int FreePort ()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		public static Options NewOptions (string saves = null)
		{
			return new Options {
				Saves = saves ?? Directory.CreateTempSubdirectory("cafe").FullName,
				SaveServerPort = FreePort(),
				MunerisServerPort = FreePort(),
			};
		}

		/// <summary>Boots into the store scene; the errors the game threw on the way fail the test.</summary>
		public static Host.Game Boot (Options options = null)
		{
			Host.Game game = Host.Game.Start(options ?? NewOptions());
			Assert.True(game.RunUntilScene("store", 30f), "the store scene was not reached");
			Assert.Empty(Engine.Errors);
			return game;
		}
	}
}
