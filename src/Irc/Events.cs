using System;
namespace Irc
{
	/// <summary>
	/// Occurs when a list of users is updated (sent as part of the event 353).
	/// <seealso href="https://www.alien.net.au/irc/irc2numerics.html"/>
	/// </summary>
	public class UpdateUsersEventArgs : EventArgs
	{
		/// <summary>
		/// Channel user list. Setters are internal, so only this assembly can change values after
		/// construction.
		/// </summary>
		public UpdateUsersEventArgs(string Channel, string[] UserList)
		{
			this.Channel = Channel;
			this.UserList = UserList;
		}

        public string Channel
        {
            get;
            internal set;
        }

        public string[] UserList
        {
            get;
            internal set;
        }
    }

	/// <summary>
	/// A user joined a channel. Values can be reassigned only within this assembly.
	/// </summary>
	public class UserJoinedEventArgs : EventArgs
	{
		public UserJoinedEventArgs(string Channel, string User)
		{
			this.Channel = Channel;
			this.User = User;
		}

        public string Channel
        {
            get;
            internal set;
        }

        public string User
        {
            get;
            internal set;
        }
    }

	/// <summary>
	/// A user left a channel. Values can be reassigned only within this assembly.
	/// </summary>
	public class UserLeftEventArgs : EventArgs
	{
		public UserLeftEventArgs(string Channel, string User)
		{
			this.Channel = Channel;
			this.User = User;
		}

        public string Channel
        {
            get;
            internal set;
        }

        public string User
        {
            get;
            internal set;
        }
    }

    /// <summary>
    /// A user sent a message to a channel. Channel is its name without the '#'. Values can be
    /// reassigned only within this assembly.
    /// </summary>
    public class ChannelMessageEventArgs : EventArgs
    {
        public ChannelMessageEventArgs(string Channel, string From, string Message)
        {
            this.Channel = Channel;
            this.From = From;
            this.Message = Message;
        }

        public string Channel
        {
            get;
            internal set;
        }

        public string From
        {
            get;
            internal set;
        }

        public string Message
        {
            get;
            internal set;
        }
    }

    /// <summary>
    /// Occurs when an exception is thrown on the IRC thread.
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
		public ExceptionEventArgs(Exception exception)
		{
            Exception = exception;
        }

        /// <summary>
        /// .NET exception thrown on the IRC thread.
        /// </summary>
        public Exception Exception
        {
            get;
            internal set;
        }

		/// <summary>
		/// Throws NullReferenceException if the object was built with a null exception.
		/// </summary>
		public override string ToString()
		{
			return Exception.ToString();
		}
	}
}
