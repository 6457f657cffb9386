using System;
using BestHTTP;
using Belvinia;
using Belvinia.Entities;
using Belvinia.Request;
using ItemsCollection = Belvinia.Entities.Inventory.ItemsCollection;


namespace Belvinia.Services
{
	/// <summary>
	/// Inventory service.
	/// </summary>
	public class InventoryService
		: BelviniaService
		, IInventoryService
	{
		/// <summary>
		/// Created on first read of Instance and cleared by ResetInstance.
		/// </summary>
		private static IInventoryService _instance = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="InventoryService"/> class.
		/// </summary>
		public InventoryService()
			: base()
		{
			this.ProfilesService = Belvinia.Services.ProfilesService.Instance;
			this.RelationsService = Belvinia.Services.RelationsService.Instance;
			this.SessionsService = Belvinia.Services.SessionsService.Instance;
		}

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static IInventoryService Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new InventoryService();
				}
				return _instance;
			}
		}


		/// <summary>
		/// Resets the instance.
		/// </summary>
		public static void ResetInstance()
		{
			_instance = null;
		}
		
		/// <summary>
		/// Gets or sets the profiles service.
		/// </summary>
		/// <value>The profiles service.</value>
		public IProfilesService ProfilesService { get; set; }

		/// <summary>
		/// Gets or sets the relations service.
		/// </summary>
		/// <value>The relations service.</value>
		public IRelationsService RelationsService { get; set; }


		/// <summary>
		/// Gets the base service URI.
		/// </summary>
		/// <value>The base service URI.</value>
		protected override string BaseServiceUri
		{
			get { return "profiles"; }
		}
		
		// IMyInventory

		/// <summary>
		/// Gets the complete inventory for the player's profile.
		/// </summary>
		/// <param name="callbackWithItems">Callback with items.</param>
		/// <param name="errorCallback">Error callback.</param>
		public void GetMyInventory(Action<ItemsCollection> callbackWithItems = null, Action<Exception> errorCallback = null, string inventoryName = null) {
			// The profile is only used as a presence check. The ID sent is read again from
			// CurrentProfile, and a null applicationID falls back to Settings.ApplicationID.
			var profile = this.ProfilesService.GetCurrentProfileOrNullAndNotifyError<AbstractProfile>(errorCallback);
			if (profile != null) {
				GetProfileInventory(this.ProfilesService.CurrentProfile.ID, callbackWithItems, errorCallback, null, inventoryName);
			}
		}

		
		/// <summary>
		/// Gets the entire inventory for a profile.
		/// </summary>
		/// <param name="profileID">Profile ID</param>
		/// <param name="callbackWithItems">Callback with items</param>
		/// <param name="errorCallback">Error callback</param>
		/// <param name="applicationID">Application ID. If not specified then SDK's settings is used</param>
		public void GetProfileInventory(string profileID, Action<ItemsCollection> callbackWithItems = null, Action<Exception> errorCallback = null, string applicationID = null, string inventoryName = null) {
			// Both null and empty strings fall back to the configured application ID.
			if (String.IsNullOrEmpty(applicationID)) {
				applicationID = Belvinia.Settings.ApplicationID;
			}
			// Only reads pass inventoryName into the URI, where it becomes the inventory_name
			// query parameter.
			var uri = createProfileInventoryURI(profileID, applicationID, inventoryName);
			PerformRequest(uri, HTTPMethods.Get,
				(request, response) => {
					// A body that fails to deserialize does not go to errorCallback. Instead
					// callbackWithItems receives null, so null means the response was unreadable.
					try {
						var inventory = deserializeInventory(response);
						if (callbackWithItems != null) callbackWithItems(inventory);
					} catch (Exception) {
						if (callbackWithItems != null) callbackWithItems(null);
					}
				},
				errorCallback);
		}


		/// <summary>
		/// Adds item to player's inventory.
		/// </summary>
		/// <param name="itemLabel">Item label</param>
		/// <param name="quantity">Quantity</param>
		/// <param name="callback">Callback with information about request success</param>
		/// <param name="errorCallback">Error callback</param>
		public void AddItemToMyInventory(string itemLabel, uint quantity = 1, Action<bool> callback = null, Action<Exception> errorCallback = null, string inventoryName = null) {
			// The current profile is validated before its id is dereferenced.
			if (!ValidatorTools.ArgumentIsNotNull(this.ProfilesService.CurrentProfile, "current profile", errorCallback)) {
				return;
			}
			this.AddItemToInventory(this.ProfilesService.CurrentProfile.id, itemLabel, quantity, callback, errorCallback, null, inventoryName);
		}
		
		
		/// <summary>
		/// Adds item to player's inventory.
		/// </summary>
		/// <param name="profileID">Profile ID</param>
		/// <param name="itemLabel">Item label</param>
		/// <param name="quantity">Quantity</param>
		/// <param name="callback">Callback with information about request success</param>
		/// <param name="errorCallback">Error callback</param>
		/// <param name="applicationID">Application ID</param>
		public void AddItemToInventory(string profileID, string itemLabel, uint quantity = 1, Action<bool> callback = null, Action<Exception> errorCallback = null, string applicationID = null, string inventoryName = null) {
			modifyInventory(HTTPMethods.Post, profileID, itemLabel, quantity, callback, errorCallback, applicationID, inventoryName);
		}


		/// <summary>
		/// Adds items to player's inventory.
		/// </summary>
		/// <param name="items">Items to add</param>
		/// <param name="callback">Callback with information about request success</param>
		/// <param name="errorCallback">Error callback</param>
		public void AddItemsToMyInventory(ItemsCollection items, Action<bool> callback = null, Action<Exception> errorCallback = null, string inventoryName = null) {
			// The current profile is validated before its ID is dereferenced.
			if (!ValidatorTools.ArgumentIsNotNull(this.ProfilesService.CurrentProfile, "current profile", errorCallback)) {
				return;
			}
			this.AddItemsToInventory(this.ProfilesService.CurrentProfile.ID, items, callback, errorCallback, null, inventoryName);
		}
		
		
		/// <summary>
		/// Adds items to player's inventory.
		/// </summary>
		/// <param name="profileID">Profile ID</param>
		/// <param name="items">Items to add</param>
		/// <param name="callback">Callback with information about request success</param>
		/// <param name="errorCallback">Error callback</param>
		/// <param name="applicationID">Application ID</param>
		public void AddItemsToInventory(string profileID, ItemsCollection items, Action<bool> callback = null, Action<Exception> errorCallback = null, string applicationID = null, string inventoryName = null) {
			modifyInventory(HTTPMethods.Post, profileID, items, callback, errorCallback, applicationID, inventoryName);
		}


		/// <summary>
		/// Removes item from player's inventory
		/// </summary>
		/// <param name="itemLabel">Item label</param>
		/// <param name="quantity">Quantity</param>
		/// <param name="callback">Callback with information about request success</param>
		/// <param name="errorCallback">Error callback</param>
		public void RemoveItemFromMyInventory(string itemLabel, uint quantity = 1, Action<bool> callback = null, Action<Exception> errorCallback = null, string inventoryName = null) {
			if (!ValidatorTools.ArgumentIsNotNull(this.ProfilesService.CurrentProfile, "current profile", errorCallback)) {
				return;
			}
			this.RemoveItemFromInventory(this.ProfilesService.CurrentProfile.id, itemLabel, quantity, callback, errorCallback, null, inventoryName);
		}


		/// <summary>
		/// Removes item from player's inventory.
		/// </summary>
		/// <param name="profileID">Profile ID</param>
		/// <param name="itemLabel">Item label</param>
		/// <param name="quantity">Quantity</param>
		/// <param name="callback">Callback with information about request success</param>
		/// <param name="errorCallback">Error callback</param>
		/// <param name="applicationID">Appliaction ID</param>
		public void RemoveItemFromInventory(string profileID, string itemLabel, uint quantity = 1, Action<bool> callback = null, Action<Exception> errorCallback = null, string applicationID = null, string inventoryName = null) {
			modifyInventory(HTTPMethods.Delete, profileID, itemLabel, quantity, callback, errorCallback, applicationID, inventoryName);
		}


		/// <summary>
		/// Removes items from player's inventory.
		/// </summary>
		/// <param name="items">Items to remove</param>
		/// <param name="callback">Callback with information about request success</param>
		/// <param name="errorCallback">Error callback</param>
		public void RemoveItemsFromMyInventory(ItemsCollection items, Action<bool> callback = null, Action<Exception> errorCallback = null, string inventoryName = null) {
			if (!ValidatorTools.ArgumentIsNotNull(this.ProfilesService.CurrentProfile, "current profile", errorCallback)) {
				return;
			}
			this.RemoveItemsFromInventory(this.ProfilesService.CurrentProfile.ID, items, callback, errorCallback, null, inventoryName);
		}


		/// <summary>
		/// Removes items from player's inventory.
		/// </summary>
		/// <param name="profileID">Profile ID</param>
		/// <param name="items">Items to remove</param>
		/// <param name="callback">Callback with information about request success</param>
		/// <param name="errorCallback">Error callback</param>
		/// <param name="applicationID">Application ID</param>
		public void RemoveItemsFromInventory(string profileID, ItemsCollection items, Action<bool> callback = null, Action<Exception> errorCallback = null, string applicationID = null, string inventoryName = null) {
			modifyInventory(HTTPMethods.Delete, profileID, items, callback, errorCallback, applicationID, inventoryName);
		}


		/// <summary>
		/// Creates the empty inventory. This method is for administration use
		/// </summary>
		/// <param name="profileID">Profile ID.</param>
		/// <param name="callback">Callback with specified inventory. Inventory is NULL when failed</param>
		/// <param name="errorCallback">Error callback</param>
		public void CreateEmptyInventory(string profileID, Action<Inventory> callback = null, Action<Exception> errorCallback = null) {
			// The inventory is created through RelationsService, with element_id holding the
			// profile ID.
			var entity = Inventory.CreateEmpty();
			entity.element_id = profileID;
			this.RelationsService.Create(entity, callback, errorCallback);
		}

		
		// private functions
		
		/// <summary>
		/// Modifies the inventory.
		/// </summary>
		/// <param name="method">Method request</param>
		/// <param name="profileID">Profile ID</param>
		/// <param name="items">Items</param>
		/// <param name="callback">Callback</param>
		/// <param name="errorCallback">Error callback</param>
		/// <param name="applicationID">Application ID</param>
		private void modifyInventory(HTTPMethods method, string profileID, ItemsCollection items, Action<bool> callback = null, Action<Exception> errorCallback = null, string applicationID = null, string inventoryName = null) {
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(profileID, "profileID", errorCallback)) {
				return;
			}
			// An empty collection is rejected locally with InvalidArgumentException, and no
			// request is sent.
			if (items.Count == 0) {
				var exc = new InvalidArgumentException("Inventory modification dictionary can't be empty");
				CallbackTools.NotifyError(exc, errorCallback);
				return;
			}
			if (String.IsNullOrEmpty(applicationID)) {
				applicationID = Belvinia.Settings.ApplicationID;
			}
			// inventoryName is left out of the URI for modifications; it travels in the JSON body
			// instead.
			var uri = createProfileInventoryURI(profileID, applicationID);
			var text = createInventoryModificationRequestBody(items, inventoryName);
			this.PerformRequest(uri, method, (request, response) => {
					if (callback != null) {
						// Only status 200 counts as success. Any other status that reaches this
						// handler yields false.
						callback(response.StatusCode == 200u);
					}
				}, errorCallback, null, text);
		}


		/// <summary>
		/// Modifies the specified inventory.
		/// </summary>
		/// <param name="method">Method.</param>
		/// <param name="profileID">Profile ID.</param>
		/// <param name="itemLabel">Item label.</param>
		/// <param name="quantity">Quantity.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		/// <param name="applicationID">Application ID.</param>
		private void modifyInventory(HTTPMethods method, string profileID, string itemLabel, uint quantity = 1, Action<bool> callback = null, Action<Exception> errorCallback = null, string applicationID = null, string inventoryName = null) {
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(profileID, "profileID", errorCallback)) {
				return;
			}
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(itemLabel, "itemLabel", errorCallback)) {
				return;
			}
			if (String.IsNullOrEmpty(applicationID)) {
				applicationID = Belvinia.Settings.ApplicationID;
			}
			// Same URI as the bulk overload. The name again goes in the body.
			var uri = createProfileInventoryURI(profileID, applicationID);
			var text = createInventoryModificationRequestBody(itemLabel, quantity, inventoryName);
			this.PerformRequest(uri, method, (request, response) => {
					if (callback != null) {
						callback(response.StatusCode == 200u);
					}
				}, errorCallback, null, text);
		}


		/// <summary>
		/// Creates the profile inventory URI for specified profile, application and ,optionally, name.
		/// </summary>
		/// <returns>The profile inventory URI.</returns>
		/// <param name="profileID">Profile ID.</param>
		/// <param name="applicationID">Application ID.</param>
		/// <param name="inventoryName">Inventory name.</param>
		private string createProfileInventoryURI(string profileID, string applicationID, string inventoryName = null) {
			// Segments are appended in this order: application ID, profile ID, then the literal
			// "inventory", all under "profiles".
			var url = this.BaseServiceUri;
			url = this.attachUrlParameter(applicationID, url);
			url = this.attachUrlParameter(profileID, url);
			url = this.attachUrlParameter("inventory", url);
			// Only null skips the query string. An empty name is still sent as inventory_name.
			if (inventoryName != null) {
				var queryParams = new System.Collections.Generic.Dictionary<string, object>();
				queryParams["inventory_name"] = inventoryName;
				url = this.attachQueryString(queryParams, url);
			}
			return url;
		}

		/// <summary>
		/// Creates the inventory modification request body for given item and quantity.
		/// </summary>
		/// <returns>The inventory modification request body.</returns>
		/// <param name="itemLabel">Item label.</param>
		/// <param name="quantity">Quantity.</param>
		/// <param name="inventoryName">Inventory name.</param>
		private string createInventoryModificationRequestBody(string itemLabel, uint quantity, string inventoryName = null) {
			var json = new System.Collections.Generic.Dictionary<string, object>();
			json["item_label"] = itemLabel;
			// quantity is unsigned, so a negative value cannot reach the body. Removal relies on
			// the DELETE method, not on the sign.
			json["quantity"] = quantity;
			if (inventoryName != null) {
				json["inventory_name"] = inventoryName;
			}
			return JSONConverter.ToJSON(json);
		}

		/// <summary>
		/// Creates the inventory modification request body for items and optional name.
		/// </summary>
		/// <returns>The inventory modification request body.</returns>
		/// <param name="items">Items.</param>
		/// <param name="inventoryName">Inventory name.</param>
		private string createInventoryModificationRequestBody(ItemsCollection items, string inventoryName = null) {
			var json = new System.Collections.Generic.Dictionary<string, object>();
			// The whole collection is handed to JSONConverter under the "items" key.
			json["items"] = items;
			if (inventoryName != null) {
				json["inventory_name"] = inventoryName;
			}
			return JSONConverter.ToJSON(json);
		}

		/// <summary>
		/// Deserializes the inventory.
		/// </summary>
		/// <returns>The inventory.</returns>
		/// <param name="response">Response.</param>
		private ItemsCollection deserializeInventory(Belvinia.Request.IResponse response) {
			// The "as" cast yields null when Items is not an ItemsCollection, and that null is
			// passed on to the caller.
			var inventory = EntityFactory<Belvinia.Entities.Inventory>.Create(response.BodyAsText, false);
			return inventory.Items as ItemsCollection;
		}
	}
}
