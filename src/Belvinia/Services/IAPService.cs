using System;
using Belvinia.Entities;
using Belvinia.Request;
using Belvinia.Services;


namespace Belvinia.Services
{
	/// <summary>
	/// IAP service.
	/// </summary>
	public class IAPService
		: BelviniaService
		, IIAPService
	{
		/// <summary>
		/// Created on first read of Instance and cleared by ResetInstance; the next read then
		/// builds a fresh service.
		/// </summary>
		private static IIAPService _instance = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="IAPService"/> class.
		/// </summary>
		public IAPService()
			: base()
		{
			// Dependencies are taken from the other services' singletons once, at construction.
			// Resetting those singletons later does not update an already built instance.
			this.SessionsService = Belvinia.Services.SessionsService.Instance;
			this.ProfilesService = Belvinia.Services.ProfilesService.Instance;
		}

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static IIAPService Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new IAPService();
				}
				return _instance;
			}
		}


		/// <summary>
		/// After a reset, the next Instance read constructs a new service, which picks up the
		/// current SessionsService and ProfilesService singletons.
		/// </summary>
		public static void ResetInstance()
		{
			_instance = null;
		}
		
		/// <summary>
		/// Profiles service
		/// </summary>
		public IProfilesService ProfilesService { get; set; }

		/// <summary>
		/// Gets the store name (`google`)
		/// </summary>
		/// <value>The store name.</value>
		public string StoreName { get { return "google"; } }
		

		protected override string BaseServiceUri
		{
			// The store segment comes from StoreName, so with "google" every request here is
			// rooted at "iap/google".
			get { return String.Format("iap/{0}", StoreName); }
		}

		/// <summary>
		/// The default domain URL parameter is disabled so it does not appear in this service's
		/// URLs.
		/// </summary>
		protected override string DefaultDomainUrlParameter {
			get { return CommunicationModule.DISABLED_URL_PARAMETER; }
		}
		
		/// <summary>
		/// The default entity URL parameter is disabled in the same way.
		/// </summary>
		protected override string DefaultEntityUrlParameter {
			get { return CommunicationModule.DISABLED_URL_PARAMETER; }
		}
		
		// IIAP

		/// <summary>
		/// Start transaction from IAP component
		/// </summary>
		/// <param name="packageID">Package ID to buy</param>
		/// <param name="callback">Callback with IAP Transaction</param>
		/// <param name="errorCallback">Error callback</param>
		public void Start(string packageID, Action<IAPTransaction> callback, Action<Exception> errorCallback = null) {
			// When there is no current profile, the error has already gone to errorCallback and
			// callback is never invoked.
			var profile = this.ProfilesService.GetCurrentProfileOrNullAndNotifyError<Profile>(errorCallback);
			if (profile == null) return;
			Start(profile.id, packageID, callback, errorCallback);
		}


		/// <summary>
		/// start transaction for specified profile from IAP component
		/// </summary>
		/// <param name="profileID">Profile ID</param>
		/// <param name="packageID">Package ID to buy</param>
		/// <param name="callback">Callback with IAP Transaction</param>
		/// <param name="errorCallback">Error callback</param>
		public void Start(string profileID, string packageID, Action<IAPTransaction> callback, Action<Exception> errorCallback = null)
		{
			// The checks run in this order. The first one that fails reports through errorCallback
			// and stops, so no request is sent and callback is not called.
			if (!checkSession(errorCallback)) return;
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(profileID, "profileID", errorCallback)) return;
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(packageID, "packageID", errorCallback)) return;
			if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback)) return;
			
			var entity = new IAPTransactionStart();
			entity.profile_id = profileID;
			entity.package_id = packageID;
			
			// The response body is parsed into an IAPTransaction before callback receives it.
			this.Create(entity, (responseText) => {
				callback(EntityFactory<IAPTransaction>.Create(responseText, false));
			}, errorCallback, true, "start");
		}

		/// <summary>
		/// Validations the specified receipt.
		/// </summary>
		/// <param name="receipt">iTunes&#39; receipt</param>
		/// <param name="callback">Callback.</param>
		/// <param name="transactionID">Transaction ID.</param>
		/// <param name="errorCallback">Error callback.</param>
		public void Validate(string receipt, Action callback, string transactionID = null, Action<Exception> errorCallback = null) {
			// Same guard order as Start: session, then receipt, then callback.
			if (!checkSession(errorCallback)) return;
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(receipt, "receipt", errorCallback)) return;
			if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback)) return;

			// This is the receipt form of the commit. transactionID is optional here and is sent
			// as null when omitted.
			var entity = new IAPTransactionCommitApple();
			entity.receipt = receipt;
			entity.transaction_id = transactionID;

			// The response body is ignored; callback only signals success.
			this.Create(entity, (responseText) => {
				callback();
			}, errorCallback, true, "validate");
		}

		/// <summary>
		/// Validate payment for message, signature, transaction ID, callback and error callback.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="signature">Signature.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="transactionID">Transaction ID.</param>
		/// <param name="errorCallback">Error callback.</param>
		public void Validate(string message, string signature, Action callback, string transactionID = null, Action<Exception> errorCallback = null) {
			if (!checkSession(errorCallback)) return;
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(message, "message", errorCallback)) return;
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(signature, "signature", errorCallback)) return;
			if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback)) return;
			
			// This is the message and signature form of the commit. transactionID stays optional.
			var entity = new IAPTransactionCommitGoogle();
			entity.message = message;
			entity.signature = signature;
			entity.transaction_id = transactionID;

			this.Create(entity, (responseText) => {
				callback();
			}, errorCallback, true, "validate");
		}

		/// <summary>
		/// validate transaction and provide rewards
		/// </summary>
		/// <param name="transactionID">Transaction ID</param>
		/// <param name="receipt">iTunes&#39; receipt</param>
		/// <param name="priceReal">e.g. "2,99 USD"</param>
		/// <param name="callback">Callback with committed transaction</param>
		/// <param name="errorCallback">Error callback</param>
		public void Buy(string transactionID, string receipt, string priceReal, Action<IAPTransaction> callback, Action<Exception> errorCallback = null) {
			// Unlike Validate, transactionID and priceReal are both required here.
			if (!checkSession(errorCallback)) return;
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(transactionID, "transactionID", errorCallback)) return;
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(receipt, "receipt", errorCallback)) return;
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(priceReal, "priceReal", errorCallback)) return;
			if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback)) return;
			
			var entity = new IAPTransactionCommitApple();
			entity.receipt = receipt;
			entity.transaction_id = transactionID;
			// priceReal is sent exactly as given, for example "2,99 USD". It is not parsed or
			// normalised.
			entity.price_real = priceReal;
			
			this.Create(entity, (responseText) => {
				callback(EntityFactory<IAPTransaction>.Create(responseText, false));
			}, errorCallback, true, "buy");
		}

		/// <summary>
		/// buys the specified transactionID, message and signature.
		/// </summary>
		/// <param name="transactionID">Transaction ID.</param>
		/// <param name="message">Message.</param>
		/// <param name="signature">Signature.</param>
		/// <param name="priceReal">Price real.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public void Buy(string transactionID, string message, string signature, string priceReal, Action<IAPTransaction> callback, Action<Exception> errorCallback = null) {
			if (!checkSession(errorCallback)) return;
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(transactionID, "transactionID", errorCallback)) return;
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(message, "message", errorCallback)) return;
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(signature, "signature", errorCallback)) return;
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(priceReal, "priceReal", errorCallback)) return;
			if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback)) return;
			// Same entity as the signature form of Validate, plus price_real.
			var entity = new IAPTransactionCommitGoogle();
			entity.message = message;
			entity.signature = signature;
			entity.transaction_id = transactionID;
			entity.price_real = priceReal;
			
			this.Create(entity, (responseText) => {
				callback(EntityFactory<IAPTransaction>.Create(responseText, false));
			}, errorCallback, true, "buy");
		}


	}
}
