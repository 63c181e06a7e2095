/*
 * Sits between a takeover plugin and the caller's delegate, so every callback passes through here
 * first. Exceptions the caller's delegate throws are caught and logged, never passed back to the
 * plugin. On failure, the request hands itself back to Manager.LoadTakeover, so the next plugin
 * reports to this same object. currentPlugin, set by the constructor or NextAttempt, decides which
 * name gets excluded.
 */
using System;
using System.Collections.Generic;

namespace Muneris
{
	/// <summary>
	/// Wraps the caller's takeover delegate and, when a plugin fails to load, retries mediation up
	/// to 3 times, each time excluding the plugin that failed.
	/// </summary>
	public class PendingTakeoverRequest : TakeoverDelegate
	{
		private TakeoverDelegate userDelegate;
		private TakeoverPlugin currentPlugin;
		private string zone;
		private List<string> exclusions = new List<string>();
		private int retries = 3;

		public PendingTakeoverRequest( TakeoverPlugin plugin, TakeoverDelegate del, string zone )
		{
			this.currentPlugin = plugin;
			this.userDelegate = del;
			this.zone = zone;
		}

		public void NextAttempt( TakeoverPlugin plugin )
		{
			currentPlugin = plugin;
		}

		public bool TakeoverLoadCompleted( Dictionary<string, object> parameters )
		{
			// With no caller delegate a loaded takeover is shown.
			if( userDelegate == null )
				return true;
			try
			{
				return userDelegate.TakeoverLoadCompleted( parameters );
			}
			catch( Exception e )
			{
				Manager.LogError( e.ToString() );
				// A delegate that throws counts as declining to show the takeover.
				return false;
			}
		}

		public void TakeoverFinished( Dictionary<string, object> parameters )
		{
			try
			{
				if( userDelegate != null )
					userDelegate.TakeoverFinished( parameters );
			}
			catch( Exception e )
			{
				Manager.LogError( e.ToString() );
			}
		}

		public void TakeoverLoadFailed()
		{
			if( retries > 0 )
			{
				Manager.LogError( "Loading of Takeover from plugin " + currentPlugin.GetType().Name + " failed. Retrying mediation..." );
				retries--;
				// Names are lowercased class names ("Adcolony" becomes "adcolony"). They pile up
				// across retries, so each new mediation skips every plugin that has failed so far.
				exclusions.Add( currentPlugin.GetType().Name.ToLower() );
				try
				{
					Manager.LoadTakeover( zone, this, exclusions );
					// The caller hears nothing yet. If LoadTakeover throws, the retry is already
					// used up and the failure goes straight to the caller.
					return;
				}
				catch( Exception e )
				{
					Manager.LogError( e.ToString() );
				}
			}
			try
			{
				if( userDelegate != null )
					userDelegate.TakeoverLoadFailed();
			}
			catch( Exception e )
			{
				Manager.LogError( e.ToString() );
			}
		}
	}
}
