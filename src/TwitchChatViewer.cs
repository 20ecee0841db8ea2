/*
 * Shows the last five Twitch chat messages in a stack of Text fields, with older lines dimmer.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TwitchChatViewer : MonoBehaviour
{
	public List<string> messages;
	public List<string> voiters;

	public Text[] msgText;

	void Start()
	{
		for(int i = 0; i < msgText.Length; i++)
		{
			// Color.Lerp from clear to white sets every channel to t, so slot 0 gets 0.6 and slot
			// 4 gets full white.
			msgText[i].color = Color.Lerp(Color.clear, Color.white, 0.5f + 0.5f*(i+1)/5f);
		}

		TwitchIrc.Instance.OnChannelMessage += AddNewMessage;
	}

	void AddNewMessage(Irc.ChannelMessageEventArgs channelMessageArgs)
	{
		string message = "<color=yellow>" + channelMessageArgs.From + ":</color> " + channelMessageArgs.Message;

		messages.Add(message);

		// Only five messages are kept, and the oldest is dropped. The newest fills the highest and
		// brightest slot, and msgText needs at least five entries.
		if(messages.Count > 5)
		{
			messages.RemoveAt(0);
		}

		for(int i = 0; i < messages.Count; i++)
		{
			msgText[i].text = messages[i];
		}
	}
}
