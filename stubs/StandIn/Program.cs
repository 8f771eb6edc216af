// Stand-in program for the configuration server and one matrix: "StandIn [configuration.xml]".
// With a file it serves that configuration at tcp://localhost:9100/Ems.RemotingServer; it always
// runs the matrix on 127.0.0.1, and sends each line typed, "class code text", as a broadcast.
using System;
using System.Threading;

namespace StandIn
{
	public class Program
	{
		public static void Main(string[] args)
		{
			if (args.Length > 0)
			{
				new ConfigurationServer(args[0]).Start(ConfigurationServer.Port);
				Console.WriteLine("configuration server: tcp://localhost:" + ConfigurationServer.Port + "/" + ConfigurationServer.ObjectUri);
			}
			MatrixStandIn matrix = new MatrixStandIn(Console.Out, MatrixStandIn.HciPort);
			Console.WriteLine("matrix: HCI on 127.0.0.1:" + MatrixStandIn.HciPort + "; type 'class code text' to broadcast");
			string line;
			while ((line = Console.ReadLine()) != null)
				matrix.Broadcast(line);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
