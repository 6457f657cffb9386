using System;
using Belvinia.Entities;

namespace Belvinia.Services
{
	/// <summary>
	/// Allows players to get, create application states.
	/// </summary>
	public class ApplicationStatesService : BelviniaService, IApplicationStatesService
	{
		/// <summary>
		/// Application states service instance.
		/// </summary>
		private static IApplicationStatesService _instance;

		/// <summary>
		/// Initializes a new instance using the shared sessions service.
		/// </summary>
		public ApplicationStatesService()
		{
			this.SessionsService = Belvinia.Services.SessionsService.Instance;
		}

		/// <summary>
		/// Gets application states service instance.
		/// Uses singleton pattern.
		/// </summary>
		public static IApplicationStatesService Instance
		{
			get
			{
				if (_instance == null) { _instance = new ApplicationStatesService(); }
				return _instance;
			}
		}

		/// <summary>
		/// Resets application state service instance.
		/// </summary>
		public static void ResetInstance()
		{
			_instance = null;
		}
			
		/// <summary>
		/// Gets the base service URI.
		/// </summary>
		/// <value>The base service URI.</value>
		protected override string BaseServiceUri
		{
			get { return "states"; }
		}

		/// <summary>
		/// Gets application states for specified criteria.
		/// </summary>
		/// <param name="criteria">Criteria.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public void Get(Criteria criteria, Action<State[]> callback, Action<Exception> errorCallback = null)
		{
			if (!ValidatorTools.ArgumentIsNotNull(criteria, "criteria", errorCallback))
			{
				return;
			}
			if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback))
			{
				return;
			}
			// The caller's criteria object is changed in place; if it is reused, the application
			// filter is added again.
			criteria.Filters.AddSimpleValueFilter("application_id", Settings.ApplicationID);
			Get(criteria,
				(responseText) =>
				{
					callback(EntityFactory<State>.CreateArray(responseText));
				}, errorCallback);
		}
			
		/// <summary>
		/// Gets single application state for specified criteria.
		/// </summary>
		/// <param name="criteria">Criteria.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public void GetSingle(Criteria criteria, Action<State> callback, Action<Exception> errorCallback = null)
		{
			if (!ValidatorTools.ArgumentIsNotNull(criteria, "criteria", errorCallback))
			{
				return;
			}
			if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback))
			{
				return;
			}
			// The application ID comes from Settings here, so it applies even without a session.
			criteria.Filters.AddSimpleValueFilter("application_id", Settings.ApplicationID);
			Get(criteria,
				(responseText) =>
				{
					// CreateOrDefault sends parsing failures to errorCallback and hands null to
					// the callback.
					callback(EntityFactory<State>.CreateOrDefault(responseText, true, errorCallback, null));
				}, errorCallback);
		}

		/// <summary>
		/// Gets single application state by ID (overloaded version).
		/// </summary>
		/// <param name="id">ID.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public void GetSingleByID(string id, Action<State> callback, Action<Exception> errorCallback = null)
		{
			// Empty IDs are rejected before any criteria are built.
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(id, "id", errorCallback))
			{
				return;
			}
			Criteria criteria = new Criteria();
			criteria.Filters.AddSimpleValueFilter("id", id);
			this.GetSingle(criteria, callback, errorCallback);
		}

		/// <summary>
		/// Creates the specified application state.
		/// </summary>
		/// <param name="action">Action.</param>
		/// <param name="state">State.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public void Create(string action, AppliedState state, Action<State> callback = null, Action<Exception> errorCallback = null)
		{
			// The state is checked before the action, so a null state is reported first when both
			// are missing.
			if (!ValidatorTools.ArgumentIsNotNull(state, "state", errorCallback))
			{
				return;
			}
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(action, "action", errorCallback))
			{
				return;
			}
			var cb = _constructCreateApplicationStateCallback(callback);
			// The true flag and the action are passed on to the base Create, which places the
			// action in the request.
			Create(state, cb, errorCallback, true, action);
		}

		/// <summary>
		/// Not available.
		/// </summary>
		/// <param name="id">ID.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		/// <param name="additionalQueryParameters">Additional query parameters.</param>
		[Obsolete("Not available")]
		public new void Delete(string id, Action callback = null, Action<Exception> errorCallback = null, System.Collections.Generic.Dictionary<string, object> additionalQueryParameters = null)
		{
			// Always fails through errorCallback; the base Delete is hidden and never called.
			CallbackTools.NotifyError(new InvalidSDKUsageException("Deleting Application States is not available."), errorCallback);
		}
			
		/// <summary>
		/// Not available.
		/// </summary>
		/// <param name="id">ID.</param>
		/// <param name="updateCriteria">Update criteria.</param>
		/// <param name="errorCallback">Error callback.</param>
		/// <param name="domainParameter">Domain parameter.</param>
		/// <param name="callback">Callback.</param>
		[Obsolete("Not available")]
		new public void Update(string id, Entity updateCriteria, Action<Exception> errorCallback = null,
			string domainParameter = null, Action callback = null)
		{
			// Always fails through errorCallback; no request is sent.
			CallbackTools.NotifyError(new InvalidSDKUsageException("Updating Application Status is not available for players."), errorCallback);
		}

		/// <summary>
		/// Constructs the request callback.
		/// </summary>
		/// <returns>The request callback.</returns>
		/// <param name="callback">Callback.</param>
		private Action<string> _constructCreateApplicationStateCallback(Action<State> callback)
		{
			Action<string> cb = null;

			if (callback != null)
			{
				cb = (string text) =>
				{
					var entity = EntityFactory<State>.Create(text);

					// This null check repeats the outer one; the callback cannot be null here.
					if (callback != null) { callback(entity); }
				};
			}

			return cb;
		}
	}
}
