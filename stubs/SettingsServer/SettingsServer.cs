// Stand-in for the game's settings server: listens on 127.0.0.1 only and answers any request, in
// proxy form for any host too, with the file of its folder named by the path's last part;
// "settings.php" answers with settings.json. Start: dotnet run --project stubs/SettingsServer [PORT]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public class SettingsServer
{
	readonly TcpListener listener;
	readonly string folder;

	public SettingsServer (int port, string folder)
	{
		this.folder = folder;
		listener = new TcpListener (IPAddress.Loopback, port);
	}

	public static void Main (string[] args)
	{
		int port = args.Length > 0 ? int.Parse (args[0]) : 8080;
		var server = new SettingsServer (port, AppContext.BaseDirectory);
		server.Start ();
		Console.WriteLine ("settings server on 127.0.0.1:" + port + "; run the game with HTTP_PROXY=http://127.0.0.1:" + port);
		Task.Delay (-1).Wait ();
	}

	public void Start ()
	{
		listener.Start ();
		Task.Run (Serve);
	}

	public void Stop () { listener.Stop (); }

	async Task Serve ()
	{
		while (true) {
			TcpClient client;
			try {
				client = await listener.AcceptTcpClientAsync ();
			} catch (Exception) {
				return;
			}
			_ = Task.Run (() => Answer (client));
		}
	}

	void Answer (TcpClient client)
	{
		using (client)
		using (NetworkStream stream = client.GetStream ()) {
			string[] request = ReadLine (stream).Split (' ');
			int length = 0;
			for (string header = ReadLine (stream); header != ""; header = ReadLine (stream))
				if (header.StartsWith ("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse (header.Substring (15).Trim ());
			var body = new byte[length];
			for (int read = 0; read < length;) read += stream.Read (body, read, length - read);
			string path = new Uri (new Uri ("http://localhost"), request[1]).AbsolutePath;
			string name = Path.GetFileName (path) == "settings.php" ? "settings.json" : Path.GetFileName (path);
			string file = Path.Combine (folder, name);
			Console.WriteLine (request[0] + " " + request[1] + " " + Encoding.UTF8.GetString (body));
			byte[] content = name != "" && File.Exists (file) ? File.ReadAllBytes (file) : null;
			string status = content == null ? "404 Not Found" : "200 OK";
			string type = name.EndsWith (".png") ? "image/png" : "application/json";
			content = content ?? Encoding.UTF8.GetBytes ("not found");
			byte[] head = Encoding.ASCII.GetBytes ("HTTP/1.1 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: "
				+ content.Length + "\r\nConnection: close\r\n\r\n");
			stream.Write (head, 0, head.Length);
			stream.Write (content, 0, content.Length);
		}
	}

	static string ReadLine (Stream stream)
	{
		var line = new List<byte> ();
		for (int b = stream.ReadByte (); b >= 0 && b != '\n'; b = stream.ReadByte ())
			if (b != '\r') line.Add ((byte)b);
		return Encoding.ASCII.GetString (line.ToArray ());
	}
}
