/*
 * Declares a generic manager for one relation, chosen by CurrentRelationID, over elements of type
 * TRelationElement. It lists, adds, removes and synchronizes elements by ID through callbacks, and
 * exposes OnNewRelationCreated for new elements.
 */
using System;
using System.Collections.Generic;
using Belvinia.Entities;
using Belvinia.Services;

namespace Belvinia.Managers
{
    /// <summary>
    /// Subscribers receive the created element together with the success and error callbacks for
    /// that element.
    /// </summary>
    public delegate void NewRelationCreatedEventHandler<TRelationElement>(TRelationElement relation, Action<TRelationElement> callback, Action<Exception> errorCallback)
        where TRelationElement : RelationElement, new();

    /// <summary>
    /// The new() constraint lets implementations construct TRelationElement instances directly.
    /// </summary>
    public interface IRelationsManager<TRelationElement> where TRelationElement : RelationElement, new()
    {
        event NewRelationCreatedEventHandler<TRelationElement> OnNewRelationCreated;

        string CurrentRelationID { get; set; }

        IRelationsService RelationsService { get; set; }

        void Get(Action<TRelationElement[]> callback, Action<Exception> errorCallback = null);

        void Add(string elementID, Action<TRelationElement> callback, Action<Exception> errorCallback = null);

        void AddMultiple(IEnumerable<string> elementIDs, Action<TRelationElement[]> callback, Action<Exception> errorCallback = null);

        void Remove(string elementID, Action callback = null, Action<Exception> errorCallback = null);

        void Synchronize(IEnumerable<string> elementIDs, Action callback = null, Action<Exception> errorCallback = null);
    }
}
