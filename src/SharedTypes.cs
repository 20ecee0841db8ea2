/*
 * Shared enums and delegates: bezier control point and spline walker modes, callback signatures
 * for IRC client events, and the item_type kinds for menu entries.
 */
using System;

public enum BezierControlPointMode
{
	Free,
	Aligned,
	Mirrored
}

public enum SplineWalkerMode
{
	Once,
	Loop,
	PingPong
}

public delegate void ChannelMessage(Irc.ChannelMessageEventArgs channelMessageArgs);
public delegate void Connected();
public delegate void ExceptionThrown(Exception exeption);
public delegate void ServerMessage(string message);
public delegate void UserJoined(Irc.UserJoinedEventArgs userJoinedArgs);
public delegate void UserLeft(Irc.UserLeftEventArgs userLeftArgs);

[Serializable]
public enum item_type
{
	Default,
	Toggle,
	Slider,
	Resolutions,
	Horizontal,
	Language,
	NextMenu
}
