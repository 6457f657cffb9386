using Belvinia.Entities;
using System;

namespace Belvinia.Services
{
	/// <summary>
	/// Allows players to manage their accounts (create, retrieve, update, delete).
	/// </summary>
	public class AccountsService : BelviniaService, IAccountsService
	{
		/// <summary>
		/// Account service instance.
		/// </summary>
		private static IAccountsService _instance;

		/// <summary>
		/// Initializes a new instance using the shared sessions service.
		/// </summary>
		public AccountsService()
		{
			// The sessions service is taken when the instance is built. After the sessions service
			// is reset, this service keeps the old one until ResetInstance is called.
			this.SessionsService = Belvinia.Services.SessionsService.Instance;
		}

		/// <summary>
		/// Gets account service instance.
		/// Uses singleton pattern.
		/// </summary>
		public static IAccountsService Instance
		{
			get
			{
				// Lazy creation without a lock; the instance is meant to be used from one thread.
				if (_instance == null) { _instance = new AccountsService(); }
				return _instance;
			}
		}

		/// <summary>
		/// Resets account service instance.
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
			get { return "accounts"; }
		}

		/// <summary>
		/// Gets the default domain URL parameter.
		/// </summary>
		/// <value>The default domain URL parameter.</value>
		protected override string DefaultDomainUrlParameter
		{
			// The empty URL parameter turns off the default domain parameter for accounts.
			get { return CommunicationModule.DISABLED_URL_PARAMETER; }
		}

		/// <summary>
		/// Gets or sets current account.
		/// </summary>
		/// <value>The current account.</value>
		public Account CurrentAccount { get; set; }

		/// <summary>
		/// Gets the accounts for specified criteria.
		/// </summary>
		/// <param name="criteria">Criteria.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public void Get(Criteria criteria, Action<Account[]> callback, Action<Exception> errorCallback = null)
		{
			Get(criteria,
				(responseText) =>
				{
					// The callback is called without a null check, so a null callback fails only
					// once the response arrives.
					callback(EntityFactory<Account>.CreateArray(responseText));
				}, errorCallback);
		}

		/// <summary>
		/// Gets single account for specified criteria.
		/// </summary>
		/// <param name="criteria">Criteria.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		/// <param name="setAsMyAccount">If set to <c>true</c> set as current account.</param>
		public void GetSingle(Criteria criteria, Action<Account> callback = null, Action<Exception> errorCallback = null, bool setAsMyAccount = false)
		{
			Get(criteria, (responseText) =>
				{
					// The second argument of Create is true here but not in the create callback,
					// so a single-account read parses the response differently from a create.
					Account account = EntityFactory<Account>.Create(responseText, true);
					if (setAsMyAccount)
					{
						// CurrentAccount is replaced only on success and only when asked for.
						this.CurrentAccount = account;
					}
					if (callback != null)
					{
						callback(account);
					}
				}, errorCallback);
		}

		/// <summary>
		/// Gets single account for specified ID (overloaded version).
		/// </summary>
		/// <param name="id">ID.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		/// <param name="setAsMyAccount">If set to <c>true</c> set as current account.</param>
		public void GetSingleByID(string id, Action<Account> callback = null, Action<Exception> errorCallback = null, bool setAsMyAccount = false)
		{
			Criteria criteria = new Criteria();
			// The ID is put straight into the filters, with no empty check at this level.
			criteria.Filters["id"] = new Criteria.Filter { Value = id };

			this.GetSingle(criteria, callback, errorCallback, setAsMyAccount);
		}

		/// <summary>
		/// Creates the specified account.
		/// </summary>
		/// <param name="account">Account.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		/// <param name="setAsMyAccount">If set to <c>true</c> sets as current account.</param>
		public void Create(Account account, Action<Account> callback = null, Action<Exception> errorCallback = null, bool setAsMyAccount = true)
		{
			// The inner callback can be null; then the response of the create is not parsed at
			// all.
			var cb = _constructCreateAccountCallback(callback, setAsMyAccount);
			Create(account, cb, errorCallback, false);
		}

		/// <summary>
		/// Deletes current account.
		/// </summary>
		/// <param name="callback">Callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public new void Delete(Action callback = null, Action<Exception> errorCallback = null)
		{
			// Without a session there is no account ID to delete, so the error callback is
			// notified and nothing is sent.
			if (!checkSession(errorCallback))
			{
				return;
			}

			// This deletes the account of the session, not CurrentAccount.
			Delete(SessionsService.CurrentSession.account_id, callback, errorCallback);
		}

		/// <summary>
		/// Updates current account using specified entity.
		/// </summary>
		/// <param name="updateCriteria">Update criteria.</param>
		/// <param name="errorCallback">Error callback.</param>
		/// <param name="callback">Callback.</param>
		public void Update(Account updateCriteria, Action<Exception> errorCallback = null, Action callback = null)
		{
			if (!checkSession(errorCallback))
			{
				return;
			}
			// Passing null for the domain parameter leaves the URL parameter handling to the base
			// service.
			Update(SessionsService.CurrentSession.account_id, updateCriteria, errorCallback, null, callback);
		}

		/// <summary>
		/// Constructs the request callback.
		/// </summary>
		/// <returns>The request callback.</returns>
		/// <param name="callback">Callback.</param>
		/// <param name="setAsMyAccount">If set to <c>true</c> set as current account.</param>
		/// <remarks>
		/// This method creates another "callback" for current service; however, this "inner" callback has the target account instance
		/// before calling the actually requested callback provided by user.
		/// In case when "inner" callback is not specified (we have an actual callback given and/or setAsMyAccount property), returns null.
		/// </remarks>
		private Action<string> _constructCreateAccountCallback(Action<Account> callback, bool setAsMyAccount)
		{
			Action<string> cb = null;

			// A callback is built only when there is something to do with the parsed account;
			// otherwise null is returned.
			if (callback != null || setAsMyAccount)
			{
				cb = (string text) =>
				{
					var account = EntityFactory<Account>.Create(text);
					if (setAsMyAccount)
					{
						this.CurrentAccount = account;
					}

					if (callback != null) { callback(account); }
				};
			}

			return cb;
		}
	}
}
