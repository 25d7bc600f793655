using Microsoft.Live;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Xml;
using Pulse.Web.UI;

namespace Pulse.Web.UI {
	/// <summary>
	/// Resolves the user's Windows Live ID email from the profiles feed and stores it in a
	/// forms-authentication cookie named "wl_id".
	/// </summary>
	public class WindowsLiveAuthStoreProvider : IAuthStoreProvider {
		#region Private Methods
		/// <summary>
		/// Discovery runs root service document, then the Profiles collection, then each profile
		/// entry. Returns the first address whose Type is "WindowsLiveID", or null when no entry
		/// has one.
		/// </summary>
		private string GetWindowsLiveID( string oAuthToken ) {
			try {
				// Only this root URI is fixed; every later URI is read from the documents it
				// returns.
				var endPoint = FindProfilesCollectionEndPoint( "https://apis.live.net/V4.1/", oAuthToken );

				//Get profiles document from discovered endpoint.
				var profilesDoc = GetAllProfiles( endPoint, oAuthToken );

				//XML namespaces are much fun. We need to simpify access to data so lets register our prefix namespace pair.
				var nsmgr = new XmlNamespaceManager( profilesDoc.NameTable );
				// The prefix is local to the XPath queries below; what must match the feed is the
				// namespace URI.
				nsmgr.AddNamespace( "atom", "http://www.w3.org/2005/Atom" );

				//Profiles will be returned as individual entries in a feed.
				var profiles = profilesDoc.GetElementsByTagName( "entry" );
				//Loop through our individual profiles and get the data we want.
				for( var i = 0; i < profiles.Count; ++i ) {
					//Each profile has a top level unique id
					var id = profiles[i].SelectSingleNode( "descendant::atom:id", nsmgr ).InnerXml;
					var title = profiles[i].SelectSingleNode( "descendant::atom:title", nsmgr ).InnerXml;
					//The basic profile will contains top node named "content".
					//Under content we find another nodes named "properties" containing various profile values.
					var userProfile = profiles[i]["content"]["properties"];
					//Search through profile data until we find the node(s) we are searching for.
					foreach( var profileData in userProfile.ChildNodes ) {
						//We have a user profile node containing profile information.
						var dataDoc = profileData as XmlElement;
						if( dataDoc != null ) {
							//Does this profile contain email address information?
							if( dataDoc.LocalName == "Emails" ) {
								//Address collection node found, iterate through each address.
								foreach( XmlNode email in dataDoc.ChildNodes ) {
									// Only "element" children carry an Address/Type pair; other
									// nodes under Emails are skipped.
									if( email.LocalName == "element" ) {
										// Reset for each element so an address is never paired
										// with another element's type.
										var address = string.Empty;
										var addressType = string.Empty;
										foreach( XmlNode emailPair in email.ChildNodes ) {
											if( emailPair.LocalName == "Address" ) {
												address = emailPair.InnerText;
											} else if( emailPair.LocalName == "Type" ) {
												addressType = emailPair.InnerText;
											}
										}
										//Was this the WindowsLiveID email address?
										if( addressType == "WindowsLiveID" ) {
											//Return the email.
											return address;
										}
									}
								}
							} //If IsEmailAddressNode
						} //If CurrentProfile
					} //Foreach ProfileData
				} //For each Entry - Profile
			} catch( WebException wex ) {
				// An HTTP error response is drained and replaced by an exception naming its status
				// code. Without a response, for example a timeout, the original WebException is
				// rethrown.
				var response = wex.Response as HttpWebResponse;
				if( response != null ) {
					using( response ) {
						this.ReadResponse( response );
						throw new Exception( string.Format( "Unexpected status code returned: {0} ", response.StatusCode ) );
					}
				} //No Response
				throw;
			} //Catch

			// Reached when no profile lists a WindowsLiveID address; StoreToken turns this into an
			// exception.
			return null;
		}

		//Given a collection endpoint address and oauth token return the collection as an XML document.
		private XmlDocument GetAllProfiles( string profilesCollectionUri, string oAuthToken ) {
			var profilesDoc = new XmlDocument();

			try {
				//Create HTTP request to the collection endpoint address.
				var request = this.CreateHttpRequest( profilesCollectionUri, oAuthToken );
				using( var wr = (HttpWebResponse)request.GetResponse() ) {
					// GetResponse throws on error statuses. Any other non-200 status returns an
					// empty document, which yields no profiles.
					if( wr.StatusCode == HttpStatusCode.OK ) {
						// CloseInput makes disposing the reader also close the response stream.
						using( XmlReader xr = XmlReader.Create( wr.GetResponseStream(), new XmlReaderSettings() { CloseInput = true } ) ) {

							profilesDoc.Load( xr );
							//Check the status.
							if( wr.StatusCode != HttpStatusCode.OK )
								throw new Exception( string.Format( "Unexpected status code returned: {0}", wr.StatusCode ) );
						} //Using XmlReader
					} //If StatusCode
				} //Using HttpWebResponse
			}
			catch( WebException wexmain ) {
				// A using statement accepts null, so a missing response falls through to the
				// rethrow.
				using( var response = wexmain.Response as HttpWebResponse ) {
					if( response != null ) {
						this.ReadResponse( response );
						throw new Exception( string.Format( "Unexpected status code returned: {0}", response.StatusCode ) );
					} //No Response
				} //Using Response
				throw;
			} //Catch

			return profilesDoc;
		}
		//Given a valid URL and access token, this method returns the profiles collection endpoint.
		private string FindProfilesCollectionEndPoint( string endPoint, string oAuthToken ) {
			//Endpoint string for additional service discovery, stored here."https://livecontacts.services.live.com/users/@L@<CID>/rest/livecontacts
			string discoveredEndPoints = null;

			//Discover root level endpoints
			var firstServiceDoc = this.GetRootLevelServiceDocument( endPoint, oAuthToken );

			//The is the XML root level document with collections for Contacts, Labels, Messages, Profiles etc
			//As we are looking for profile information, we must find the profile collection endpoint.
			var profileServiceDoc = this.GetServiceDocument( firstServiceDoc, "Profiles", oAuthToken );

			// Profiles is looked up twice. The first lookup in the root document leads to the
			// Profiles service document; this one finds the collection URI inside it.
			discoveredEndPoints = this.ConstructUri( profileServiceDoc, "Profiles" );
			if( string.IsNullOrEmpty( discoveredEndPoints ) )
				throw new ArgumentException( "unable to find profiles collection URI" );

			return discoveredEndPoints;
		}

		//Makes a data service request to the root level endpoint, and loads the result
		//into an XML document.
		private XmlDocument GetRootLevelServiceDocument( string serviceEndPoint, string oAuthToken ) {
			//Build up our root level service document
			var serviceDoc = new XmlDocument();

			//Because we want service information, request the endpoint as an HTTP "GET" method, accepting application/atom+xml.
			//Include the oauth code in the authorization header field.
			var request = this.CreateHttpRequest( serviceEndPoint, oAuthToken );
			//Using the Http request create a HttpWebResponse object to handle the response data from the request.
			using( HttpWebResponse wr = (HttpWebResponse)request.GetResponse() ) {
				//Now we have the response from the root level endpoint request, we can load and save our
				//service agreement XML document.
				using( XmlReader xr = XmlReader.Create( wr.GetResponseStream(), new XmlReaderSettings() { CloseInput = true } ) )
				{ 
					serviceDoc.Load( xr );
					//For debugging, expose the root level services endpoint response as a string.
					this.ReadResponse( wr );
					//Check for HTTP status code in the HttpWebResponse.  We are expecting 200, for OK.
					if( wr.StatusCode != HttpStatusCode.OK )
						throw new Exception( string.Format( "Unexpected status code returned: {0}", wr.StatusCode ) );
				} //XmlReader
			} //HttpWebResonse
			return serviceDoc;
		}

		//Given a service agreement document, create a collection URI, and call the service
		//to get the Service document for that collection.
		/// <param name="serviceDocument">An XmlDocument object containg the Service document for the user.</param>
		/// <param name="collectionName">The collection key from the service document, for the desired collection.</param>
		/// <returns>An XML document</returns>
		private XmlDocument GetServiceDocument( XmlDocument serviceDocument, string collectionName, string oAuthToken ) {
			//Now we can discover what the actual endpoint is for the collectionName collection, starting with what they have provided us:
			var collectionUri = this.ConstructUri( serviceDocument, collectionName );
			//Setup our service document return.
			var resultDoc = new XmlDocument() { XmlResolver = null };

			//Call the service to make an HTTP GET request to the referenced profiles collection URI. The
			//result is the profiles collection service document.
			var request = this.CreateHttpRequest( collectionUri, oAuthToken );
			try {
				using( var wr = (HttpWebResponse)request.GetResponse() ) {
					// XmlResolver was cleared above, so loading fetches no external DTDs or
					// entities.
					resultDoc.Load( wr.GetResponseStream() );
				} //HttpWebResponse
			} catch( WebException wex ) {
				using( var response = wex.Response as HttpWebResponse ) {
					if( response != null ) {
						this.ReadResponse( response );
						throw new Exception( string.Format( "Unexpected status code returned: {0} ", response.StatusCode ) );
					} //No Response
				} //Using HttpWebResponse
				throw;
			} //Catch
			return resultDoc;
		}

		//Build and prepare an Http request object for a data service call.
		//Used to create both root level and collection level requests.
		private HttpWebRequest CreateHttpRequest( string serviceEndPoint, string oAuthToken ) {
			// WebRequest.Create rejects relative URIs, so every endpoint passed here must already
			// be absolute.
			var request = (HttpWebRequest)WebRequest.Create( serviceEndPoint );
			request.Method = "GET";
			request.Accept = "application/atom+xml";
			// The token becomes the entire Authorization header value with no scheme added, so
			// callers pass the full value.
			request.Headers.Add( HttpRequestHeader.Authorization, oAuthToken );
			return request;
		}

		//Always check to see if the returned service document entry contains the collection prefix, if so make sure you use it.
		//The collection URIs are in relative or absolute form (they contain a prefix), so if you
		//find the prefix (xml:base) use it.
		//Uses the service document XMLDocument, and gets the collection URI based on the collection name you pass.
		private string ConstructUri( XmlDocument serviceDocument, string collectionName ) {
			string endPoint;
			var nt = new NameTable();
			var ns = new XmlNamespaceManager( nt );
			//Adding the prefixes x and atom, and the corresponding
			//namespace URIs. We can then easily refer to these prefixes
			//in the Xpath.
			ns.AddNamespace( "x", "http://www.w3.org/2007/app" );
			// Both queries below must match, or .Value throws NullReferenceException.
			// collectionName is placed inside single quotes, so it must not contain one.
			ns.AddNamespace( "atom", "http://www.w3.org/2005/Atom" );

			//First get the namespace
			var xmlNamespace = serviceDocument.DocumentElement.SelectSingleNode( "//x:workspace/@xml:base", ns ).Value;
			//Next get the collection names path
			var xpath = string.Format( "//x:collection[atom:title='{0}']/@href", collectionName );
			//Query the service document for the collction path string
			endPoint = serviceDocument.DocumentElement.SelectSingleNode( xpath, ns ).Value;
			//Check if the path is fully qualifed, or if its prefixed
			if( !endPoint.StartsWith( "http://" ) && !endPoint.StartsWith( "https://" ) ) {
				endPoint = xmlNamespace + endPoint;
			}

			return endPoint;
		}

		/// <summary>
		/// Consumes the whole body and disposes its stream; a response body can be read only once.
		/// </summary>
		public string ReadResponse( HttpWebResponse response ) {
			if( response == null ) {
				throw new ArgumentNullException( "response", "Value cannot be null" );
			}
			var resultString = "";

			using( Stream responseStream = response.GetResponseStream() ) {
				using( var sr = new StreamReader( responseStream ) ) {
					resultString = sr.ReadToEnd();
				} //StreamReader
			} //Stream

			return resultString;
		}

		/// <summary>
		/// Exchanges a verification code for an access token, or returns null when the reply lacks
		/// wrap_access_token. Values are inserted unencoded, so they must already be URL-safe.
		/// </summary>
		private string GetAccessToken( string verificationCode ) {
			var settingsMap = WebConfigurationManager.AppSettings;

			//Access token endpoint.
			var accessTokenUri = "https://consent.live.com/AccessToken.aspx";


			string msg =
				String.Format( "{0}?wrap_client_id={1}&wrap_client_secret={2}&wrap_callback={3}&wrap_verification_code={4}&idtype={5}",
					accessTokenUri,
					//Modify appSettings to add your App ID and Secret under the appSettings element in web.config file. 
					settingsMap["wll_appid"], settingsMap["wll_secret"],
					//This sample stores Windows Live ID (publicly visible on Windows Live Contacts), 
					//so for testing set the callback domain to "http://fabrikam.com"
					"http://www.fabrikam.com", verificationCode,
					"CID" );

			byte[] postBytes = Encoding.UTF8.GetBytes( msg );

			//Make a POST request to the access token Uri with the given fields.
			WebRequest tokenRequest = WebRequest.Create( accessTokenUri );
			tokenRequest.Method = "POST";
			tokenRequest.ContentType = "application/x-www-form-urlencoded";
			// Must be the UTF-8 byte count, not the character count; "é" is one character but two
			// bytes.
			tokenRequest.ContentLength = postBytes.Length;
			Stream requestStream = tokenRequest.GetRequestStream();
			requestStream.Write( postBytes, 0, postBytes.Length );
			WebResponse tokenResponse = tokenRequest.GetResponse();

			String responseString = null;
			using( var sr = new StreamReader( tokenResponse.GetResponseStream(), System.Text.Encoding.UTF8 ) ) {
				responseString = sr.ReadToEnd();
			} //StreamReader

			NameValueCollection collection = HttpUtility.ParseQueryString( responseString );
			// ParseQueryString URL-decodes the value; a missing key gives null.
			return collection["wrap_access_token"];
		}
		#endregion

		/// <summary>
		/// authInfo must contain "AccessToken", or the indexer throws KeyNotFoundException.
		/// </summary>
		public void StoreToken( System.Web.HttpContext context, string userId, IDictionary<string, string> authInfo ) {
			var windowsLiveID = this.GetWindowsLiveID( authInfo["AccessToken"] );
			if( string.IsNullOrEmpty( windowsLiveID ) )
				throw new Exception( "The profile has no Windows Live ID" );
			// The cookie holds the encrypted forms ticket, not the plain ID. It has no expiry, so
			// it ends with the browser session.
			context.Response.Cookies.Add( new HttpCookie( "wl_id", FormsAuthentication.GetAuthCookie( windowsLiveID, false ).Value ) );
		}
	}
}
