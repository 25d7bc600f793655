/*
 * Helpers for web views. GetFavorites builds a sorted menu of personal feed views, and the
 * ResolveFeed and ResolveActivity overloads turn a route id into a feed or activity plus the
 * caller's access level. On failure they either call the optional onNotFound or onForbidden
 * callback and return, or throw an HttpException with 404 or 403.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Web;
using Pulse.Backend.Entities;
using Pulse.Feeds;
using Pulse.Services;

namespace Pulse.Web.UI {
	/// <summary>
	/// Menu node whose Children list starts empty, so items can be appended without a null check.
	/// </summary>
	public class MenuItem {
		public string Name;
		public string Url;
		public string StreamId;
		public List<MenuItem> Children = new List<MenuItem>();

		public MenuItem( string name, string url, string streamId ) {
			this.Name = name;
			this.Url = url;
			this.StreamId = streamId;
		}
	}

	public static class Utility {
		public static List<MenuItem> GetFavorites() {
			var result = new List<MenuItem>();

			foreach( var item in Backend.Current.Feeds.ListFeedViews() ) {
				if( item.Type == FeedViewType.Personal ) {
					// Inside this branch the type is always Personal, so viewname is the
					// URL-encoded view name; for example, 'My Team' becomes 'My+Team'.
					string url = VirtualPathUtility.ToAbsolute( "~/streams/my/activities?view=personal&viewid=" )
						+ item.Id + "&viewname=" + HttpUtility.UrlEncode( item.Type.Equals( FeedViewType.Personal ) ? item.Name : "view" );
					string streamId = item.Id.ToString();

					MenuItem parent = new MenuItem( item.Name, url, streamId );
					foreach( var child in Backend.Current.Feeds.GetFeedView( item.Id ).Feeds ) {
						parent.Children.Add( new MenuItem(
							child.Name
							, VirtualPathUtility.ToAbsolute( "~/streams/" + child.FeedId + "/activities" )
							, child.FeedId.ToString() ) );
					}

					result.Add( parent );
				}
			}

			// Only the top-level items are sorted by Name; children keep the order the backend
			// returned.
			result.Sort( ( x, y ) => { return x.Name.CompareTo( y.Name ); } );
			return result;
		}

		public static string GetVersionHash() {
			var info = FileVersionInfo.GetVersionInfo( Assembly.GetExecutingAssembly().Location );
			return PulseConfiguration.Version + "b" + info.ProductVersion;
		}

		public static void ResolveFeed( string id, out IFeed feed, out AccessLevel accessLevel, Action onNotFound = null, Action onForbidden = null ) {
			accessLevel = AccessLevel.NoAccess;
			feed = null;

			Guid sourceId;
			// 'my' in any letter case maps to the caller's own feed, and anonymous callers always
			// get 403, even when onForbidden is given.
			if( string.Compare( id, "my", StringComparison.InvariantCultureIgnoreCase ) == 0 ) {
				if( PulseContext.Current.SecurityContext.IsAnonymous ) {
					throw new HttpException( 403, "Forbidden" );
				}
				sourceId = PulseContext.Current.FeedContext.MyFeed.FeedId;
			} else {
				if( !Guid.TryParse( id, out sourceId ) ) {
					if( onNotFound != null ) {
						onNotFound();
						// Returning through the callback leaves feed null and accessLevel
						// NoAccess.
						return;
					} else {
						throw new HttpException( 404, "Resource Not Found" );
					}
				}
			}

			ResolveFeed( sourceId, out feed, out accessLevel, onNotFound, onForbidden );
		}

		public static void ResolveFeed( Guid id, out IFeed feed, out AccessLevel accessLevel, Action onNotFound = null, Action onForbidden = null ) {
			accessLevel = AccessLevel.NoAccess;

			feed = Backend.Current.Feeds.GetFeed( id, false );

			// The id may name a stream, so the lookup falls back to that stream's feed; only
			// NotFoundPulseException is swallowed here.
			if( feed == null ) {
				// try to resolve in case id is a stream
				try {
					var stream = Backend.Current.Feeds.GetStream( id, AccessLevel.NoAccess );
					if( stream != null ) {
						feed = Backend.Current.Feeds.GetFeed( stream.FeedId, false );
					}
				} catch( NotFoundPulseException ) { }
			}

			if( feed == null ) {
				if( onNotFound != null ) {
					onNotFound();
					return;
				} else {
					throw new HttpException( 404, "Resource Not Found" );
				}
			}

			// look for this in the http context
			string keyName = string.Format( "access:{0}:{1}", feed.FeedId, PulseContext.Current.SecurityContext.Account.Id );
			// Items lasts for one request, so this key, built from the feed and the account,
			// spares repeat GetFeedAccessLevel calls, and NoAccess results are cached too.
			if( HttpContext.Current.Items[keyName] != null ) {
				accessLevel = (AccessLevel)HttpContext.Current.Items[keyName];
			} else {
				accessLevel = Backend.Current.Feeds.GetFeedAccessLevel( feed );
				HttpContext.Current.Items[keyName] = accessLevel;
			}

			if( accessLevel == AccessLevel.NoAccess ) {
				if( onForbidden != null ) {
					onForbidden();
					return;
				} else {
					throw new HttpException( 403, "Forbidden" );
				}
			}
		}

		/// <summary>
		/// An AccessDeniedPulseException from either lookup maps to onForbidden or 403, and
		/// accessLevel ends up as that of the feed the activity was sent to.
		/// </summary>
		public static void ResolveActivity( Guid id, out Activity activity, out IFeed toFeed, out AccessLevel accessLevel, Action onNotFound = null, Action onForbidden = null, bool avoidCache = false ) {
			accessLevel = AccessLevel.NoAccess;
			activity = null;
			toFeed = null;

			try {
				// avoidCache bypasses the activity cache and loads the full activity from the
				// backend.
				if( avoidCache ) {
					activity = Backend.Current.Activities.GetActivityFull( id );
				} else {
					activity = Backend.Current.Activities.Cache.GetActivity( id );
				}

				if( activity == null ) {
					if( onNotFound != null ) {
						onNotFound();
						return;
					} else {
						throw new HttpException( 404, "Resource Not Found" );
					}
				}
			} catch( AccessDeniedPulseException ) {
				if( onForbidden != null ) {
					onForbidden();
					return;
				} else {
					throw new HttpException( 403, "Forbidden" );
				}
			}

			ResolveFeed( activity.To.FeedId, out toFeed, out accessLevel, onNotFound, onForbidden );
		}
	}
}
