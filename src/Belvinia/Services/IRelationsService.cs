/*
 * Declares callback-based operations on relation elements: reading a relation's elements, creating
 * one or several, updating one, and deleting one. Every method returns void and passes its outcome
 * to a success callback, with a separate callback that receives an Exception. It also inherits the
 * request members of IService and ICommunicationModule.
 */
using Belvinia.Entities;
using System;
using System.Collections.Generic;

namespace Belvinia.Services
{
    public interface IRelationsService : ICommunicationModule, IService
    {
        /// <summary>
        /// The new() constraint lets implementations create TRelationElement instances.
        /// </summary>
        void Get<TRelationElement>(string relation_id, Action<TRelationElement[]> callback,
            Action<Exception> errorCallback = null) where TRelationElement : RelationElement, new();

        void Create<TRelationElement>(TRelationElement element, Action<TRelationElement> callback = null,
            Action<Exception> errorCallback = null) where TRelationElement : RelationElement, new();

        void CreateMultiple<TRelationElement>(IEnumerable<TRelationElement> elements, Action<TRelationElement[]> callback = null,
            Action<Exception> errorCallback = null) where TRelationElement : RelationElement, new();

        void DeleteElement(string relation_id, string element_id, Action callback = null, Action<Exception> errorCallback = null);

        /// <summary>
        /// Here both callbacks are required, and the error callback comes before the success
        /// callback, so positional callers must keep that order.
        /// </summary>
        void Update<TRelationElement>(string relation_id, string element_id, int? ord, TRelationElement update,
            Action<Exception> errorCallback, Action callback) where TRelationElement : RelationElement, new();
    }
}
