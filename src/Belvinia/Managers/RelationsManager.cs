using System;
using System.Collections.Generic;

using Belvinia.Entities;
using Belvinia.Services;

namespace Belvinia.Managers
{	
	/// <summary>
	/// Tracks a single relation on the server. CurrentRelationID: empty means none exists yet, null
	/// means unknown or invalid and most operations silently do nothing.
	/// </summary>
	public class RelationsManager<TRelationElement> : IRelationsManager<TRelationElement> where TRelationElement : RelationElement, new()
	{		
		//--------------------------------------
		// Initialization
		//--------------------------------------
		
		public RelationsManager ()
		{
			RelationsService = Belvinia.Services.RelationsService.Instance;
			CurrentRelationID = String.Empty;
		}

		//--------------------------------------
		// IRelationsManager Members
		//--------------------------------------

		/// <see cref="Belvinia.Managers.IRelationsManager.OnNewRelationCreated"/>
		public event NewRelationCreatedEventHandler<TRelationElement> OnNewRelationCreated;
				
		/// <see cref="Belvinia.Managers.IRelationsManager.RelationsService"/>
		public IRelationsService RelationsService { get; set; }

		/// <see cref="Belvinia.Managers.IRelationsManager.CurrentRelationID"/>
		public string CurrentRelationID { get; set; }

		/// <see cref="Belvinia.Managers.IRelationsManager.Get"/>
		public void Get (Action<TRelationElement[]> callback, Action<Exception> errorCallback = null)
		{
			//Callback is mandatory
			if (!ValidatorTools.ArgumentIsNotNull (callback, "callback", errorCallback))
				return;

			//If this is an empty relation
			if (CurrentRelationID == String.Empty) {
				// No relation exists, so there is nothing to fetch.
				callback.Invoke (new TRelationElement[0]);
				
				//Otherwise if the current relation is actually set to something
			} else if (CurrentRelationID != null) {

				// A null ID falls through both branches and no callback is ever invoked.
				RelationsService.Get<TRelationElement> (CurrentRelationID,
					callback,
                    (error) => {

					//If the error is an undefined object exception, that means they've got no relations
					//currently. In this case, we simply return an empty array. THe caller can figure for themselves
					//that they have no relations.
					if (error is UndefinedObjectException) {
						callback.Invoke (new TRelationElement[0]);
					} else {
						CallbackTools.NotifyError(error, errorCallback);
					}

				});
			}
		}

		/// <see cref="Belvinia.Managers.IRelationsManager.Add"/>
		public void Add (String elementID, Action<TRelationElement> callback, Action<Exception> errorCallback = null)
		{
			// Parameter - 'elementID'
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty (elementID, "elementID", errorCallback))
				return;

			// Parameter - 'callback'
			if (!ValidatorTools.ArgumentIsNotNull (callback, "callback", errorCallback))
				return;

			// A null CurrentRelationID creates nothing and invokes no callback.
			var element = new TRelationElement ();
			element.element_id = elementID;
			element.relation_id = CurrentRelationID;		

			if (CurrentRelationID == String.Empty) {

				//If this is an empty friend relation we need to create a new relations instance.
				_createNewRelation (element, callback, errorCallback);

			} else if (CurrentRelationID != null) {

				// Existing relation: add the element to it, falling back to a new relation if the
				// server no longer has it.
				RelationsService.Create<TRelationElement> (element, callback, (exception) => {
					//If the friend relation ID is current set, and the error was a
					//404, that likely means that the user had 'Friend' relation,
					//but then deleted their account. So we'll create a new one.
					if (exception is UndefinedObjectException) {
						_createNewRelation (element, callback, errorCallback);
					} else {
						CallbackTools.NotifyError (exception, errorCallback);
					}
				});
			}
		}

		/// <see cref="Belvinia.Managers.IRelationsManager.AddMultiple"/>
		public void AddMultiple (IEnumerable<String> elementIDs, Action<TRelationElement[]> callback, Action<Exception> errorCallback = null)
		{
			// Parameter - 'elementIDs'
			if (!ValidatorTools.EnumerableArgumentIsNotNullOrEmpty (elementIDs, "elementIDs", errorCallback))
				return;
			
			// Parameter - 'callback'
			if (!ValidatorTools.ArgumentIsNotNull (callback, "callback", errorCallback))
				return;

			string relationID = CurrentRelationID;
			bool isNewRelationCreated = false; 

			//If the current relation is empty, this is a special instance (non-existent), so we record their relationship
			//as this special case. Then we'll remember the case, so we can create a new friend relation at the end.
			if (CurrentRelationID == String.Empty) {
				// A null relation_id asks the server to create a new relation for these elements.
				relationID = null;
				isNewRelationCreated = true;

				//Otherwise if the current relation is set, we'll use it.
			} else if (CurrentRelationID != null) {
				relationID = CurrentRelationID;

				//Otherwise it's in an invalid state, and we'll just get out.
			} else {
				// Null relation ID: returns without invoking either callback.
				return;
			}

			var relations = new LinkedList<TRelationElement> ();
			foreach (string elementID in elementIDs) {
				var element = new TRelationElement ();
				element.element_id = elementID;
				element.relation_id = relationID;
				relations.AddLast (element);
			}			
						
			RelationsService.CreateMultiple<TRelationElement> (relations, (returnedElements)=>{
				_onCreateMultipleSucceeded(returnedElements, callback, errorCallback, isNewRelationCreated);
			}, errorCallback);

		}

		/// <see cref="Belvinia.Managers.IRelationsManager.Remove"/>
		public void Remove (String elementID, System.Action callback = null, Action<Exception> errorCallback = null)
		{
			// Parameter - 'elementID'
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty (elementID, "elementID", errorCallback))
				return;

			//Notify an error if the relation is empty
			if (CurrentRelationID == String.Empty) {
				CallbackTools.NotifyError (new UndefinedObjectException ("Empty friend relation or current relation id not set"), errorCallback);

			} else if (CurrentRelationID != null) {
				//Otherwise, try to delete this friend relation.
				RelationsService.DeleteElement (CurrentRelationID, elementID, callback, errorCallback);
			}
		}

		/// <see cref="Belvinia.Managers.IRelationsManager.Synchronize"/>
		public void Synchronize (IEnumerable<String> elementIDs, System.Action callback = null, Action<Exception> errorCallback = null)
		{
			// Parameter - 'elementIDs'
			if (!ValidatorTools.ArgumentIsNotNull (elementIDs, "elementIDs", errorCallback))
				return;

			// Diffs the desired IDs against the server's current list, then applies adds and
			// deletes one step at a time.
			Get ((relation) => {

				_onSynchronizeCurrentElementsReceived(elementIDs, relation, callback, errorCallback);

			}, errorCallback);
		}

		//--------------------------------------
		// Private Methods
		//--------------------------------------

		private void _createNewRelation (TRelationElement element, Action<TRelationElement> callback, Action<Exception> errorCallback)
		{
			// Clearing relation_id makes the server allocate a new relation rather than adding to
			// the stale one.
			element.relation_id = null;

			//Create a new friend relation
			RelationsService.Create<TRelationElement> (element, (returnedElement) => {

				//Set the current friend relation ID
				CurrentRelationID = returnedElement.relation_id;

				//If the caller has requested an 'on new relation created' event, give a callback that
				//gives the caller an opportunity to update the appropriate items in the current profile.
				if (OnNewRelationCreated != null) {
					// The handler takes over the callback and must call it itself.
					OnNewRelationCreated (returnedElement, callback, errorCallback);

					//Otherwise, simply callback as normal, since no further action was requested
				} else {
					callback (returnedElement);
				}				

			}, errorCallback);
		}

		//Represents the case where the friend is added, and it turned out the friend was for a completely new relation
		private void _onCreateMultipleSucceeded (TRelationElement[] returnedElements, Action<TRelationElement[]>callback, Action<Exception> errorCallback, bool isNewRelationCreated)
		{
			if (isNewRelationCreated) {

				//Get the new friend relation ID
				var firstElement = returnedElements[0];
				// Assumes a non-empty result; every element shares the new relation, so the first
				// one's ID is used.
				CurrentRelationID = firstElement.relation_id;

				//If the caller has requested an 'on new relation created' event, give a callback that
				//gives the caller an opportunity to update the appropriate items in the current profile.
				if (OnNewRelationCreated != null) {
					// The handler expects a single-element callback; it is adapted to hand back
					// the whole array.
					OnNewRelationCreated (firstElement, (elementNotUsed)=>{ callback(returnedElements); }, errorCallback);

					//Otherwise, simply callback as normal, since no further action was requested
				} else {
					callback (returnedElements);
				}				
				
			} else {
				callback (returnedElements);
			}
		}
		
		/// <summary>
		/// O(n*m) comparison. Example: input {a,b}, server {b,c} gives add {a}, delete {c}.
		/// Duplicate inputs not already present are added twice.
		/// </summary>
		private void _onSynchronizeCurrentElementsReceived ( IEnumerable<string> elementIDs, TRelationElement[] relation, Action callback, Action<Exception> errorCallback)
		{
			//Initialize collection we'll use to notify callers of what to add and remove
			var elementsToAdd = new LinkedList<string>();
			var elementsToDelete = new LinkedList<string>();

			foreach( string inputID in elementIDs )
			{
				var itemFound = false;

				foreach( var relationItem in relation)
				{
					if (relationItem.element_id == inputID ) {
						itemFound = true;
						break;
					}
				}

				if (!itemFound)
					elementsToAdd.AddLast(inputID);
			}

			foreach( var relationItem in relation)
			{
				var itemFound = false;
				
				foreach( string inputID in elementIDs )
				{					
					if (relationItem.element_id == inputID ) {
						itemFound = true;
						break;
					}
				}
				
				if (!itemFound)
					elementsToDelete.AddLast(relationItem.element_id);
			}

			_onSynchronizeOperation(elementsToAdd, elementsToDelete, callback, errorCallback);
		}

		private void _onSynchronizeOperation( LinkedList<string> elementsToAdd, LinkedList<string> elementsToDelete , Action callback, Action<Exception> errorCallback)
		{
			// Adds are done before deletes; each step recurses back here until both lists are
			// empty.
			if (elementsToAdd.Count == 1) 
			{
				_onSynchronizeOperationForAddSingle(elementsToAdd, elementsToDelete, callback,errorCallback);	
				
			} else if( elementsToAdd.Count > 1 ) {
				
				_onSynchronizeOperationForAddMultiple(elementsToAdd, elementsToDelete, callback,errorCallback);	
				
			} else if (elementsToDelete.Count > 0 ) {
				
				_onSynchronizeOperationForDelete(elementsToAdd, elementsToDelete, callback,errorCallback);				
				
			} else  {			
				_onSynchronizeOperationForComplete (callback);				
			}
		}

		private void _onSynchronizeOperationForAddSingle( LinkedList<string> elementsToAdd, LinkedList<string> elementsToDelete , Action callback, Action<Exception> errorCallback)
		{
			// Add can create the relation if none exists, and the update of CurrentRelationID is
			// what later Remove calls depend on.
			var addedElement = elementsToAdd.Last.Value;
			
			Add(addedElement, (added)=> {
				
				// Clearing after success prevents the recursion from adding again; on error the
				// chain stops and callback never fires.
				elementsToAdd.Clear();
				_onSynchronizeOperation (elementsToAdd, elementsToDelete, callback, errorCallback);
				
				
			}, errorCallback);
		}
		
		private void _onSynchronizeOperationForAddMultiple( LinkedList<string> elementsToAdd, LinkedList<string> elementsToDelete , Action callback, Action<Exception> errorCallback)
		{
			AddMultiple(elementsToAdd,(added)=> {
				
				elementsToAdd.Clear();
				_onSynchronizeOperation (elementsToAdd, elementsToDelete, callback, errorCallback);
				
				
			}, errorCallback);
		}
		
		private void _onSynchronizeOperationForDelete( LinkedList<string> elementsToAdd, LinkedList<string> elementsToDelete , Action callback, Action<Exception> errorCallback)
		{
			var friendToDelete = elementsToDelete.Last.Value;
			
			Remove(friendToDelete, ()=> {
				
				// Removed only after the server confirms, one delete per round trip.
				elementsToDelete.RemoveLast();
				_onSynchronizeOperation (elementsToAdd, elementsToDelete, callback, errorCallback);
				
			}, errorCallback);
		}
		
		/// <summary>
		/// The callback is optional for Synchronize, unlike Get/Add.
		/// </summary>
		private void _onSynchronizeOperationForComplete(Action callback)
		{
			if (callback != null)
				callback ();
		}
	}
}
