/*
 * Tests the Twitch chat client over real TCP links. One test uses a local IRC server on port 6667
 * that a second client also joins. The others use a fake server made from a TcpListener on a free
 * loopback port. The game's TwitchIrc, TwitchBox and TwitchChatViewer components are built in code
 * with their fields wired by hand. Peer wraps the far end of a link, and its Until plays engine
 * frames while it waits, so the game keeps running while a test waits for a line. The tests check
 * the login lines, the chat text format, the five-line window, PING replies and the dropping of
 * the link on an empty login.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TwitchTests : GameTest
{
	/// <summary>A chat user on the local server, or a fake server's end of the game's link.</summary>
	sealed class Peer : IDisposable
	{
		readonly TcpClient client;
		readonly StreamReader reader;
		readonly StreamWriter writer;
		/// <summary>
		/// This holds an unfinished read between loops and calls, so a late line is not lost by
		/// starting a second ReadLineAsync.
		/// </summary>
		Task<string> next;

		public Peer(TcpClient c)
		{
			client = c;
			reader = new StreamReader(c.GetStream());
			// IRC lines end in CRLF, and AutoFlush sends each line as soon as it is written.
			writer = new StreamWriter(c.GetStream()) { NewLine = "\r\n", AutoFlush = true };
		}

		public void Send(params string[] lines) { foreach (string l in lines) writer.WriteLine(l); }

		/// <summary>Plays frames until a line holding every part arrives, and returns it; null when the link closes.</summary>
		public string Until(params string[] parts)
		{
			Stopwatch w = Stopwatch.StartNew();
			while (w.Elapsed.TotalSeconds < 10)
			{
				next = next ?? reader.ReadLineAsync();
				// It waits 5 ms for a line; otherwise it plays a frame so the game side can send.
				if (!next.Wait(5)) { Engine.Frame(); continue; }
				string line = next.Result;
				next = null;
				// A null line means the stream closed. Lines missing any part are skipped, and
				// with no parts the first line is returned.
				if (line == null || parts.All(line.Contains)) return line;
			}
			throw new TimeoutException("no line with " + string.Join(" ", parts));
		}

		public void Dispose() { client.Close(); }
	}

	static void FramesUntil(Func<bool> done)
	{
		Stopwatch w = Stopwatch.StartNew();
		// The sleep lets background I/O progress between frames; the final assert fails the test
		// after 10 seconds.
		while (!done() && w.Elapsed.TotalSeconds < 10) { Engine.Frame(); Thread.Sleep(5); }
		Assert.True(done());
	}

	/// <summary>
	/// An eight-hex-digit random suffix keeps names apart on the shared server.
	/// </summary>
	static string NewName(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }

	static TwitchBox Box(TwitchIrc irc)
	{
		TwitchBox box = LevelScene.Obj("TwitchBox").AddComponent<TwitchBox>();
		box.twitchIRC = irc;
		box.cg = box.gameObject.AddComponent<CanvasGroup>();
		box.t = box.gameObject.AddComponent<RectTransform>();
		box.usernameIF = LevelScene.Child<InputField>("Username", box.transform);
		box.tokenIF = LevelScene.Child<InputField>("Token", box.transform);
		return box;
	}

	/// <summary>What the input field does when the player ends an edit.</summary>
	static void Type(InputField field, string text)
	{
		field.text = text;
		// Setting text does not fire onEndEdit, so it is invoked directly to run the box's
		// handlers.
		field.onEndEdit.Invoke(text);
	}

	static TwitchIrc Irc(int port = 6667)
	{
		TwitchIrc irc = LevelScene.Obj("TwitchIrc").AddComponent<TwitchIrc>();
		irc.Server = "127.0.0.1";
		irc.Port = port;
		return irc;
	}

	/// <summary>A fake chat server on a free port of this machine, and the game's client pointed at it.</summary>
	static TcpListener Listen(out TwitchIrc irc)
	{
		// Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
		TcpListener server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		irc = Irc(((IPEndPoint)server.LocalEndpoint).Port);
		return server;
	}

	static TwitchChatViewer Viewer()
	{
		TwitchChatViewer v = LevelScene.Obj("TwitchChat").AddComponent<TwitchChatViewer>();
		v.messages = new List<string>();
		// There are five text slots, which is the window the viewer test checks.
		v.msgText = new Text[5];
		for (int i = 0; i < 5; i++) v.msgText[i] = LevelScene.Child<Text>("Message" + i, v.transform);
		return v;
	}

	/// <summary>The game's client joined to a fake server, with a chat viewer; returns the server's end.</summary>
	static Peer FakeServerChat(out TwitchChatViewer viewer)
	{
		TcpListener server = Listen(out TwitchIrc irc);
		irc.Username = irc.Channel = "Streamer";
		irc.OauthToken = "oauth:test";
		viewer = Viewer();
		// One frame lets the client connect, so AcceptTcpClient returns instead of waiting.
		Engine.Frame();
		Peer link = new Peer(server.AcceptTcpClient());
		// Stopping the listener leaves the accepted link open.
		server.Stop();
		// The channel was set as "Streamer" but the JOIN is expected in lower case; Until skips
		// the login lines before it.
		Assert.Equal("JOIN #streamer", link.Until("JOIN"));
		return link;
	}

	[Fact]
	public void TwitchRunShowsChannelChatAndBotFollowsPlayer()
	{
		string name = NewName("runner"), chatter = NewName("chatter");
		IntroScript.twitchRun = true;
		// The intro scene: the chat client, the intro with one card and the Twitch box it fades in.
		TwitchIrc irc = Irc();
		TwitchBox box = Box(irc);
		IntroScript intro = LevelScene.Obj("Intro").AddComponent<IntroScript>();
		intro.tb = box;
		intro.cards = new[] { new IntroCard { delay = 0.1f } };
		intro.infoText = LevelScene.Child<Text>("Info", intro.transform);
		intro.cam = LevelScene.Child<Camera>("Camera", intro.transform);
		SceneManager.AddScene(LevelScene.Index, "Level_1-1", () =>
		{
			LevelScene.Build();
			Viewer();
			TwitchGlitchBot bot = LevelScene.Obj("GlitchBot").AddComponent<TwitchGlitchBot>();
			bot.t = bot.transform;
		});
		// Two seconds covers the 0.1 s intro card and the box fading in, which is checked through
		// interactable.
		Engine.Run(2f);
		Assert.True(box.cg.interactable);

		using Peer other = new Peer(new TcpClient("127.0.0.1", 6667));
		other.Send("PASS oauth:test", "NICK " + chatter, "USER " + chatter + " 8 * :" + chatter);
		// " 001 " is the welcome reply; " 366 " below marks the end of the join.
		other.Until(" 001 ");
		other.Send("JOIN #" + name);
		other.Until(" 366 ");

		Type(box.usernameIF, name);
		Type(box.tokenIF, "oauth:test");
		box.FadeOut();
		Engine.Run(1f);
		SceneManager.LoadScene(LevelScene.Index);
		// The other user sees the game's JOIN only after the level loads with the typed login.
		other.Until(":" + name + "!", "JOIN");
		Engine.Run(0.5f);

		other.Send("PRIVMSG #" + name + " :hello", "PRIVMSG #" + name + " :gg");
		TwitchChatViewer viewer = UnityEngine.Object.FindObjectOfType<TwitchChatViewer>();
		FramesUntil(() => viewer.messages.Count == 2);
		// Each chatter's name is shown in yellow before the text.
		Assert.Equal("<color=yellow>" + chatter + ":</color> hello", viewer.msgText[0].text);
		Assert.Equal("<color=yellow>" + chatter + ":</color> gg", viewer.msgText[1].text);

		Transform bot = GameObject.Find("GlitchBot").transform, player = PlayerScript.instance.t;
		// The bot starts 40 units to the side and 100 back; after one second it must be over 8
		// units closer and turned at least halfway toward the player.
		bot.position = player.position + new Vector3(40f, 0f, -100f);
		bot.rotation = Quaternion.identity;
		float distance = Vector3.Distance(bot.position, player.position), angle = Vector3.Angle(bot.forward, player.position - bot.position);
		Engine.Run(1f);
		Assert.True(Vector3.Distance(bot.position, player.position) < distance - 8f);
		Assert.True(Vector3.Angle(bot.forward, player.position - bot.position) < angle / 2f);

		// Destroying the client's object is expected to send a QUIT that the other user sees.
		UnityEngine.Object.Destroy(irc.gameObject);
		other.Until(":" + name + "!", "QUIT");
		Assert.Empty(UnityEngine.Debug.errors);
	}

	[Fact]
	public void EmptyFieldClearsTheLoginAndDropsTheLink()
	{
		TcpListener server = Listen(out TwitchIrc irc);
		TwitchBox box = Box(irc);
		Engine.Frame();
		Type(box.usernameIF, "Streamer");
		Type(box.tokenIF, "oauth:test");
		Engine.Frame();
		using Peer link = new Peer(server.AcceptTcpClient());
		Assert.Equal("JOIN #streamer", link.Until("JOIN"));

		Type(box.usernameIF, "");
		Assert.Equal("", irc.Username);
		Assert.Equal("", irc.Channel);
		// The fake server's end reads null, meaning the game closed the link.
		Assert.Null(link.Until("anything"));
		Type(box.tokenIF, "");
		Assert.Equal("", irc.OauthToken);
	}

	[Fact]
	public void ViewerShowsTheNewestFiveInOrder()
	{
		using Peer link = FakeServerChat(out TwitchChatViewer viewer);
		for (int i = 1; i <= 7; i++) link.Send(":bob!bob@host PRIVMSG #streamer :m" + i);
		FramesUntil(() => viewer.messages.Contains("<color=yellow>bob:</color> m7"));
		// After m1 to m7, the slots hold m3 to m7 in order, read from each text's last two
		// characters.
		Assert.Equal(new[] { "m3", "m4", "m5", "m6", "m7" }, viewer.msgText.Select(t => t.text.Substring(t.text.Length - 2)));
		Assert.Equal(5, viewer.messages.Count);
	}

	[Fact]
	public void PingIsAnsweredAndOtherLinesAreNotShown()
	{
		using Peer link = FakeServerChat(out TwitchChatViewer viewer);
		link.Send("PING :tmi.twitch.tv");
		Assert.Equal("PONG :tmi.twitch.tv", link.Until("PONG"));
		// The lines are another channel, a NOTICE, a numeric reply and a PRIVMSG with no sender or
		// colon text; none of them may be shown.
		link.Send(":bob!bob@host PRIVMSG #other :elsewhere", ":bob!bob@host NOTICE #streamer :notice",
			":tmi.twitch.tv 001 streamer :Welcome", "PRIVMSG #streamer no-text", ":ann!ann@host PRIVMSG #streamer :shown");
		FramesUntil(() => viewer.messages.Count > 0);
		// The extra 0.1 s gives any wrongly accepted line time to appear before the list is
		// compared.
		Engine.Run(0.1f);
		Assert.Equal(new[] { "<color=yellow>ann:</color> shown" }, viewer.messages);
	}
}
