using System.Collections.Generic;
using System.Linq;

namespace Belvinia.Request
{
	/// <summary> 
	/// Keeps track for the requests all over the session between the game and the server. 
	/// </summary> 
	public static class RequestRegistry
	{
		/// <summary> 
		/// Internal list of performed requests.
		/// </summary> 
		private static readonly IList<IRequest> _performedRequests = new List<IRequest>();

		/// <summary> 
		/// List of performed requests. 
		/// </summary> 
		public static IList<IRequest> Requests
		{
			get { return _performedRequests; }
		}

		/// <summary> 
		/// Aborts all possible requests. 
		/// </summary> 
		/// <remarks> 
		/// When using multi-threaded architecture, you should use this method, for example, when user logs-out to cancel all requests performed and to prevent zombie threads. 
		/// </remarks> 
		public static void AbortAll()
		{
			// Finished requests stay in the list until cleared, so they are aborted again here as
			// well.
			foreach (var request in _performedRequests) { request.Abort(); }
		}

		/// <summary> 
		/// Clears all finished requests. 
		/// </summary> 
		/// <remarks> 
		/// This method removes all requests which are either aborted, finished with success or with error (including network error). 
		/// </remarks> 
		public static void ClearFinished()
		{
			// These names must match the ToString of the BestHTTP request states. The list is
			// copied with ToArray first so that removing items does not break the enumeration.
			foreach (var request in _performedRequests.Where(x => x.State == "Finished" || x.State == "Error" || x.State == "Aborted" || x.State == "TimedOut").ToArray())
			{
				_performedRequests.Remove(request);
			}
		}

		public static void Register(IRequest request)
		{
			// Duplicates are not checked; each retry registers a new request object.
			_performedRequests.Add(request);
		}
	}
}
