/*
 * Declares account lookup, creation, deletion and update, each completing through callbacks, and
 * holds a settable CurrentAccount.
 */
using System;
using Belvinia.Entities;

namespace Belvinia.Services
{
    public interface IAccountsService : ICommunicationModule, IService
    {
        Account CurrentAccount { get; set; }

        void Get(Criteria criteria, Action<Account[]> callback, Action<Exception> errorCallback = null);

        /// <summary>
        /// setAsMyAccount defaults to false for lookups but to true for Create below.
        /// </summary>
        void GetSingle(Criteria criteria, Action<Account> callback = null, Action<Exception> errorCallback = null, bool setAsMyAccount = false);

        void GetSingleByID(string id, Action<Account> callback = null, Action<Exception> errorCallback = null, bool setAsMyAccount = false);

        void Create(Account account, Action<Account> callback = null, Action<Exception> errorCallback = null, bool setAsMyAccount = true);

        void Delete(Action callback = null, Action<Exception> errorCallback = null);

        /// <summary>
        /// Here the error callback comes before the success callback, the reverse of the other
        /// methods.
        /// </summary>
        void Update(Account updateCriteria, Action<Exception> errorCallback = null, Action callback = null);
    }
}
