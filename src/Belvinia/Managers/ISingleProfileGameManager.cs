/*
 * Declares a manager for a single-profile game session: it creates or logs in an account, then
 * holds the account, profile and inventory and refreshes or saves them through settable services.
 * MyProfile, MyAccount and MyInventory are read-only in this interface.
 */
using System;
using Belvinia.Entities;
using Belvinia.Services;

namespace Belvinia.Managers
{
    /// <summary>
    /// Handlers take the properties of the profile being created and return a collection, which
    /// lets them substitute or amend those properties.
    /// </summary>
    public delegate PropertyCollection OnBeforeNewProfileCreatedEventHandler(PropertyCollection createdProfileProperties);

    public interface ISingleProfileGameManager<TProfile> where TProfile : AbstractProfile, new()
    {
        event OnBeforeNewProfileCreatedEventHandler OnBeforeNewProfileCreated;

        bool IsAuthenticated { get; set; }

        TProfile MyProfile { get; }

        Account MyAccount { get; }

        Inventory.ItemsCollection MyInventory { get; }

        IAccountsService AccountsService { get; set; }

        ISessionsService SessionsService { get; set; }

        IProfilesService ProfilesService { get; set; }

        IInventoryService InventoryService { get; set; }

        string ProfileTemplateResourceLabel { get; set; }

        string ProfileName { get; set; }

        void CreateNew(string emailAddress, string password, string fullName, Action callback, Action<Exception> errorCallback = null);

        void LogIn(string emailAddress, string password, Action callback, Action<Exception> errorCallback = null);

        void RefreshInventory(Action callback, Action<Exception> errorCallback = null);

        void RefreshProfile(Action callback, Action<Exception> errorCallback = null);

        /// <summary>
        /// Changes are passed as a TProfile instance rather than as separate fields.
        /// </summary>
        void SaveProfile(TProfile changes, Action callback, Action<Exception> errorCallback = null);

        bool IsMyProfile(string profileID);
    }
}
