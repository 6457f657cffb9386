/*
 * Declares inventory reading and editing for the current profile or a given profile. Each
 * operation comes in a My form and a form taking profileID, and adding or removing works either on
 * one item label with a quantity or on a whole ItemsCollection. Optional inventoryName and
 * applicationID arguments select which inventory is meant.
 */
using System;
using Belvinia.Entities;

namespace Belvinia.Services
{
    public interface IInventoryService : ICommunicationModule, IService
    {
        IProfilesService ProfilesService { get; set; }

        IRelationsService RelationsService { get; set; }

        void GetMyInventory(Action<Inventory.ItemsCollection> callbackWithItems, Action<Exception> errorCallback = null, string inventoryName = null);

        /// <summary>
        /// applicationID exists only on the profile forms, not on the My forms.
        /// </summary>
        void GetProfileInventory(string profileID, Action<Inventory.ItemsCollection> callbackWithItems = null, Action<Exception> errorCallback = null, string applicationID = null, string inventoryName = null);

        /// <summary>
        /// quantity is unsigned and defaults to 1, so a negative amount cannot be passed; removal
        /// goes through the RemoveItem methods instead.
        /// </summary>
        void AddItemToMyInventory(string itemLabel, uint quantity = 1, Action<bool> callback = null, Action<Exception> errorCallback = null, string inventoryName = null);

        void AddItemToInventory(string profileID, string itemLabel, uint quantity = 1, Action<bool> callback = null, Action<Exception> errorCallback = null, string applicationID = null, string inventoryName = null);

        void AddItemsToMyInventory(Inventory.ItemsCollection items, Action<bool> callback = null, Action<Exception> errorCallback = null, string inventoryName = null);

        void AddItemsToInventory(string profileID, Inventory.ItemsCollection items, Action<bool> callback = null, Action<Exception> errorCallback = null, string applicationID = null, string inventoryName = null);

        void RemoveItemFromMyInventory(string itemLabel, uint quantity = 1, Action<bool> callback = null, Action<Exception> errorCallback = null, string inventoryName = null);

        void RemoveItemFromInventory(string profileID, string itemLabel, uint quantity = 1, Action<bool> callback = null, Action<Exception> errorCallback = null, string applicationID = null, string inventoryName = null);

        void RemoveItemsFromMyInventory(Inventory.ItemsCollection items, Action<bool> callback = null, Action<Exception> errorCallback = null, string inventoryName = null);

        void RemoveItemsFromInventory(string profileID, Inventory.ItemsCollection items, Action<bool> callback = null, Action<Exception> errorCallback = null, string applicationID = null, string inventoryName = null);

        /// <summary>
        /// Unlike the rest, this takes no inventory name and returns the created Inventory rather
        /// than a bool.
        /// </summary>
        void CreateEmptyInventory(string profileID, Action<Inventory> callback = null, Action<Exception> errorCallback = null);
    }
}
