using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Chat client for Twitch. Once Username, Channel and OauthToken are all set it logs in and joins
/// #Channel; changing or clearing any of them drops that connection. Lines are read on a socket
/// thread and handled in Update, so OnChannelMessage is raised on the game's thread.
/// </summary>
public class TwitchIrc : MonoBehaviour
{
	public static TwitchIrc Instance;

	public string Server = "irc.chat.twitch.tv";
	public int Port = 6667;

	public string Username;
	public string Channel;
	public string OauthToken;

	public event ChannelMessage OnChannelMessage;

	object sync = new object();
	Queue<string> lines = new Queue<string>();
	TcpClient client;
	StreamWriter writer;
	string login;
	string joined;

	void Awake()
	{
		// Set up in the Twitch box's scene and still needed by the chat viewer after it loads scene 1.
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		string wanted = null;
		if(!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Channel) && !string.IsNullOrEmpty(OauthToken))
		{
			wanted = Server + ":" + Port + " " + Username + " " + Channel + " " + OauthToken;
		}

		if(wanted != login)
		{
			Disconnect();
			login = wanted;
			if(login != null)
			{
				Connect();
			}
		}

		string[] pending;
		lock(sync)
		{
			pending = lines.ToArray();
			lines.Clear();
		}

		for(int i = 0; i < pending.Length; i++)
		{
			HandleLine(pending[i]);
		}
	}

	void OnDestroy()
	{
		Disconnect();
		if(Instance == this)
		{
			Instance = null;
		}
	}

	void Connect()
	{
		// Twitch logins and channel names are lower case.
		string nick = Username.ToLowerInvariant();
		joined = "#" + Channel.ToLowerInvariant();

		TcpClient c = new TcpClient();
		lock(sync)
		{
			client = c;
		}

		string host = Server;
		int port = Port;
		string[] hello = {
			"PASS " + OauthToken,
			"NICK " + nick,
			"USER " + nick + " 8 * :" + nick,
			"JOIN " + joined
		};

		Thread thread = new Thread(() => Listen(c, host, port, hello));
		thread.IsBackground = true;
		thread.Start();
	}

	void Disconnect()
	{
		lock(sync)
		{
			if(client != null)
			{
				client.Close();
			}
			client = null;
			writer = null;
			lines.Clear();
		}
		joined = null;
	}

	/// <summary>
	/// Runs on the socket thread: connects, logs in, then queues every line until the connection
	/// ends. A connection that has been replaced or dropped queues nothing more.
	/// </summary>
	void Listen(TcpClient c, string host, int port, string[] hello)
	{
		try
		{
			c.Connect(host, port);
			NetworkStream stream = c.GetStream();
			StreamWriter w = new StreamWriter(stream, new UTF8Encoding(false));
			w.NewLine = "\r\n";
			StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));

			lock(sync)
			{
				if(client != c)
				{
					return;
				}
				writer = w;
				for(int i = 0; i < hello.Length; i++)
				{
					w.WriteLine(hello[i]);
				}
				w.Flush();
			}

			string line;
			while((line = reader.ReadLine()) != null)
			{
				lock(sync)
				{
					if(client != c)
					{
						return;
					}
					lines.Enqueue(line);
				}
			}
		}
		catch(Exception e)
		{
			lock(sync)
			{
				if(client != c)
				{
					return;
				}
			}
			Debug.Log("TwitchIrc: " + e.Message);
		}
		finally
		{
			c.Close();
		}
	}

	void Send(string line)
	{
		lock(sync)
		{
			if(writer == null)
			{
				return;
			}
			try
			{
				writer.WriteLine(line);
				writer.Flush();
			}
			catch(Exception e)
			{
				Debug.Log("TwitchIrc: " + e.Message);
			}
		}
	}

	/// <summary>
	/// Answers PING and raises OnChannelMessage for a PRIVMSG to the joined channel, in the form
	/// ":nick!user@host PRIVMSG #channel :text". Every other line is ignored.
	/// </summary>
	void HandleLine(string line)
	{
		// Tags come first only if they were asked for, which this client does not do.
		if(line.StartsWith("@"))
		{
			int tagsEnd = line.IndexOf(' ');
			line = tagsEnd < 0 ? "" : line.Substring(tagsEnd + 1);
		}

		string prefix = "";
		if(line.StartsWith(":"))
		{
			int prefixEnd = line.IndexOf(' ');
			if(prefixEnd < 0)
			{
				return;
			}
			prefix = line.Substring(1, prefixEnd - 1);
			line = line.Substring(prefixEnd + 1);
		}

		if(line == "PING" || line.StartsWith("PING "))
		{
			Send("PONG" + line.Substring(4));
			return;
		}

		if(!line.StartsWith("PRIVMSG "))
		{
			return;
		}

		int textStart = line.IndexOf(" :");
		if(textStart < 0)
		{
			return;
		}

		string target = line.Substring(8, textStart - 8).Trim();
		if(joined == null || !string.Equals(target, joined, StringComparison.OrdinalIgnoreCase))
		{
			return;
		}

		string from = prefix;
		int nickEnd = from.IndexOf('!');
		if(nickEnd >= 0)
		{
			from = from.Substring(0, nickEnd);
		}

		if(OnChannelMessage != null)
		{
			OnChannelMessage(new Irc.ChannelMessageEventArgs(target.Substring(1), from, line.Substring(textStart + 2)));
		}
	}
}
