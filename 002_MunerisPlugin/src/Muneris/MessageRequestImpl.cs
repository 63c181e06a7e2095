/*
 * Collects messages from several message plugins for one request. Each plugin that answers later
 * registers as pending, appends messages, and reports completion. When the last pending plugin
 * completes, the caller's delegate receives a read-only view of everything collected.
 * Manager.GetMessages creates one per call and calls the delegate itself if nothing is pending
 * after dispatch.
 */
using System;
using System.Collections.Generic;

namespace Muneris
{
	public class MessageRequestImpl : MessageRequest
	{
		private List<Message> inbox = new List<Message>();
		private List<MessagePlugin> pendingPlugins = new List<MessagePlugin>();
		private GetMessageOptions options;
		private MessageDelegate cb;

		public MessageRequestImpl (MessageDelegate del, GetMessageOptions options)
		{
			this.options = options;
			this.cb = del;
		}

		public void Append( Message message )
		{
			inbox.Add( message );
		}

		/// <summary>
		/// Registering twice has no effect, so one Completed call per plugin clears it.
		/// </summary>
		public void Pending( MessagePlugin plugin )
		{
			if( pendingPlugins.IndexOf( plugin ) < 0 )
				pendingPlugins.Add( plugin );
		}

		public void Completed( MessagePlugin plugin )
		{
			pendingPlugins.Remove( plugin );
			if( pendingPlugins.Count == 0 )
			{
				Manager.Log( "Message request has completed." );
				if( cb != null )
				{
					try
					{
						cb.ReceivedMessages( inbox.AsReadOnly() );
					}
					catch( Exception e )
					{
						Manager.LogError( e.ToString() );
					}
				}
			}
		}

		public bool IsCompleted()
		{
			return pendingPlugins.Count == 0;
		}

		public void CallDelegate()
		{
			try
			{
				cb.ReceivedMessages( inbox.AsReadOnly() );
			}
			catch( Exception e )
			{
				Manager.LogError( e.ToString() );
			}
		}

		public GetMessageOptions GetOptions()
		{
			return options;
		}
	}
}
