using Belvinia.Entities;
using Belvinia.Request;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belvinia.Services
{
    /// <summary>
    /// Singleton service for relations such as friend lists. Each instance binds to the shared
    /// SessionsService, so requests run under the current login.
    /// </summary>
    public class RelationsService : BelviniaService, ICommunicationModule, IRelationsService, IService
    {
        private static IRelationsService _instance = null;

        /// <summary>
        /// Takes the session from SessionsService.Instance at construction. After
        /// SessionsService.ResetInstance, this service keeps the old session holder until its own
        /// ResetInstance is called.
        /// </summary>
        public RelationsService()
        {
            SessionsService = Services.SessionsService.Instance;
        }

        public static IRelationsService Instance
        {
            get
            {
                // Created lazily on first access. There is no locking, so the first access is
                // expected from a single thread, such as Unity's main thread.
                if (_instance == null) _instance = new RelationsService();
                return _instance;
            }
        }

        /// <summary>
        /// Clears only this singleton. The next Instance access builds a fresh service that picks
        /// up whatever SessionsService.Instance is at that moment.
        /// </summary>
        public static void ResetInstance()
        {
            _instance = null;
        }

        protected override string BaseServiceUri
        {
            get { return "relations"; }
        }

        protected override string DefaultDomainUrlParameter
        {
            // Relation requests carry no domain segment in the URL. Relations are addressed by
            // entity id only.
            get { return CommunicationModule.DISABLED_URL_PARAMETER; }
        }

        protected override string DefaultEntityUrlParameter
        {
            get { return "relation_id"; }
        }

        /// <summary>
        /// Gets the specific relation with the id given relation_id.
        /// </summary>
        /// <typeparam name="TRelationElement">The target class extending RelationElement into which the relation's elements are loaded</typeparam>
        /// <param name="relation_id">The target relation's ID</param>
        /// <param name="callback">A callback to invoke once results have been retrieved. Results will be an array of TRelationType instances.</param>
        /// <param name="errorCallback">A callback to invoke if any service error has occured</param>
        public void Get<TRelationElement>(string relation_id, Action<TRelationElement[]> callback, Action<Exception> errorCallback = null) where TRelationElement : RelationElement, new()
        {
            /* Just some checks on arguments sanity */
            if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(relation_id, "relation_id", errorCallback))
                return;
            // The callback is required here, unlike in Create. The fetched elements have nowhere
            // else to go.
            if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback))
                return;
            // A request needs an active session. Without one, the error goes to errorCallback and
            // nothing is sent.
            if (!checkSession(errorCallback))
                return;
            Criteria criteria = new Criteria();
            criteria.Filters.AddSimpleValueFilter("relation_id", relation_id);
            // A throwaway instance supplies the type tag, so only elements of TRelationElement's
            // relation type come back. This is needed because one relation_id may hold elements of
            // several types.
            criteria.Filters.AddSimpleValueFilter("relation_type", new TRelationElement().TypeInFilter);

            Get(criteria, (string responseText) =>
            {
                callback(EntityFactory<TRelationElement>.CreateArray(responseText));
            }, errorCallback);
        }

        /// <summary>
        /// Creates a new relation comprised of one single element.
        /// If you don't need the result of the P-Service request, the use of this method is recommended instead of using CreateMultiple, because the reception and JSON parsing of the P-Service response can be skipped this way.
        /// </summary>
        /// <typeparam name="TRelationElement">The relation's type as a subclass of RelationElement.</typeparam>
        /// <param name="element">An instance of the RelationElement subtype to represent the first element of the new relation.</param>
        /// <param name="callback">Optional callback to invoke once the creation process suceeds.</param>
        /// <param name="errorCallback">A callback to invoke if any service error has occured</param>
        public void Create<TRelationElement>(TRelationElement element, Action<TRelationElement> callback = null, Action<Exception> errorCallback = null) where TRelationElement : RelationElement, new()
        {
            /* Just some checks on arguments sanity */
            if (!ValidatorTools.ArgumentIsNotNull(element, "element", errorCallback))
                return;

            // Stays null when no callback was given. The response body is then not parsed into an
            // entity.
            Action<string> stringCallback = _constructCreateRelationCallback<TRelationElement>(callback);
            // relation_type is set from the element's own type tag before sending. Callers cannot
            // send a mismatched type.
            element.relation_type = element.TypeInFilter;
            base.Create(element, stringCallback, errorCallback);
        }

        /// <summary>
        /// Creates a new relation comprised of multiple elements.
        /// </summary>
        /// <typeparam name="TRelationElement"></typeparam>
        /// <param name="elements"></param>
        /// <param name="callback"></param>
        /// <param name="errorCallback">A callback to invoke if any service error has occured</param>
        public void CreateMultiple<TRelationElement>(IEnumerable<TRelationElement> elements, Action<TRelationElement[]> callback = null, Action<Exception> errorCallback = null)
            where TRelationElement : RelationElement, new()
        {
            /* Just some checks on arguments sanity */
            if (!ValidatorTools.EnumerableArgumentIsNotNullOrEmpty(elements, "elements", errorCallback))
                return;

            // As in Create, a null callback means the response is not parsed.
            Action<string> stringCallback = _constructCreateMultipleRelationCallback<TRelationElement>(callback);
            // Every element is folded into one RelationImport, so the whole set goes out as a
            // single bulk request.
            RelationImport import = _constructImportFromRelationElements(elements);
            // Sent to the "bulk" sub-endpoint. The two true flags are passed through to the base
            // Create unchanged.
            base.Create(import, stringCallback, errorCallback, true, "bulk", true);
        }

        /// <summary>
        /// Updates the properties of a relation's element.
        /// </summary>
        /// <typeparam name="TRelationElement">The relation's type as a subclass of RelationElement</typeparam>
        /// <param name="relation_id">The targeted relation's ID</param>
        /// <param name="element_id">The element's ID. Can be null if not changed. Either element_id or ord must be defined, both cannot be null.</param>
        /// <param name="ord">The elements order. Optional.</param>
        /// <param name="update">An instance of the elements type with update values to be applied on the object.</param>
        /// <param name="errorCallback">A callback to invoke if any service error has occured</param>
        /// <param name="callback">Optional callback to invoke once the update process suceeds.</param>
        public void Update<TRelationElement>(string relation_id, string element_id, int? ord, TRelationElement update, Action<Exception> errorCallback, Action callback)
            where TRelationElement : RelationElement, new()
        {

            // relation_id is required. element_id and ord are both optional here, and neither is
            // checked for null.
            if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(relation_id, "relation_id", errorCallback))
                return;
            if (!ValidatorTools.ArgumentIsNotNull(update, "update criteria", errorCallback))
                return;

            string resource_uri = BaseServiceUri;
            Dictionary<string, object> queryParameters = new Dictionary<string, object>();
            // The validator runs silently (no error callback, last flag false). An empty
            // element_id is then left out of the query and does not count as an error.
            if (ValidatorTools.StringArgumentIsNotNullOrEmpty(element_id, "element_id", null, false))
                queryParameters["element_id"] = element_id;
            // ord 0 is still sent, because only null is skipped. For example, ord = 0 gives
            // "ord=0" in the query string.
            if (ord != null)
                queryParameters["ord"] = ord.Value;
            resource_uri = attachQueryString(queryParameters, resource_uri);
            // relation_id travels in the JSON body, not the URL. It is written onto the caller's
            // update object, which is changed as a side effect.
            update.relation_id = relation_id;

            // The callback fires on any 2xx status.
            PerformRequest(resource_uri, BestHTTP.HTTPMethods.Put, (IRequest request, IResponse response) =>
                                                                { if (response != null && response.StatusCode >= 200 && response.StatusCode < 300 && callback!=null) { callback(); } },
                                                           errorCallback, null, JSONConverter.ToJSON(update), false, true);
        }

        /// <summary>
        /// Deletes an elment of a relation
        /// </summary>
        /// <param name="relation_id">The id of the relation's instance</param>
        /// <param name="element_id">The element's id</param>
        public void DeleteElement(string relation_id, string element_id, Action callback = null, Action<Exception> errorCallback = null)
        {
            // Both ids must be non-empty. The relation goes in the URL and the element goes in the
            // query, like "?element_id=...".
            if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(relation_id, "relation_id", errorCallback))
                return;
            if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(element_id, "element_id", errorCallback))
                return;
            Dictionary<string, object> queryParameters = new Dictionary<string, object>();
            queryParameters.Add("element_id", element_id);
            this.Delete(relation_id, callback, errorCallback, queryParameters);
        }

        /// <summary>
        /// Returns null when callback is null. Callers rely on this to skip parsing the response.
        /// </summary>
        private Action<string> _constructCreateRelationCallback<TRelationElement>(Action<TRelationElement> callback) where TRelationElement : RelationElement, new()
        {
            Action<string> stringCallback = null;
            if (callback != null)
                stringCallback = (string text) =>
                {
                    // Parses a single element from the response. The false flag is passed through
                    // to EntityFactory.Create.
                    TRelationElement element = EntityFactory<TRelationElement>.Create(text, false);
                    if (callback != null) callback(element);
                };
            return stringCallback;
        }

        /// <summary>
        /// Same as the single-element builder but parses an array. It returns null for a null
        /// callback.
        /// </summary>
        private Action<string> _constructCreateMultipleRelationCallback<TRelationElement>(Action<TRelationElement[]> callback) where TRelationElement : RelationElement, new()
        {
            Action<string> stringCallback = null;
            if (callback != null)
                stringCallback = delegate(string text)
                {
                    TRelationElement[] elements = EntityFactory<TRelationElement>.CreateArray(text);
                    if (callback != null) callback(elements);
                };
            return stringCallback;
        }

        /// <summary>
        /// The element set must be non-empty. The first element supplies relation_type and
        /// relation_id for the whole import, and CreateMultiple ensures the set is non-empty.
        /// </summary>
        private RelationImport _constructImportFromRelationElements<TRelationElement>(IEnumerable<TRelationElement> elements) where TRelationElement : RelationElement, new()
        {
            RelationImport import = new RelationImport();
            LinkedList<string> elementIDs = new LinkedList<string>();
            LinkedList<PropertyCollection> properties = new LinkedList<PropertyCollection>();
            // Flag is true until the first element is seen. It captures that element exactly once.
            bool firstElementWasFound = true;
            TRelationElement firstElement = null;
            foreach (TRelationElement element in elements)
            {
                /* The generic element structure is used to extract elementIDs and properties */
                GenericRelationElement genericElement = EntityFactory<GenericRelationElement>.Create(element.ToJSON(), false);
                // Each element's JSON is reparsed as a GenericRelationElement. This lets ids and
                // properties be read without knowing the subtype's fields.
                elementIDs.AddLast(genericElement.element_id);
                // Elements without properties add a null entry. properties therefore stays as long
                // as element_ids, and indices line up; when no element has any, none is sent.
                if (genericElement.properties != null)
                    properties.AddLast(genericElement.properties);
                else
                    properties.AddLast((PropertyCollection)null);
                if (firstElementWasFound)
                {
                    // Only the first element's type and relation_id are used. Later elements with
                    // different values are folded in under the first one's.
                    firstElement = element;
                    firstElementWasFound = false;
                }
            }
            import.element_ids = elementIDs.ToArray();
            import.properties = properties.Any(p => p != null) ? properties.ToArray() : new PropertyCollection[0];
            import.relation_type = firstElement.TypeInFilter;
            import.relation_id = firstElement.relation_id;
            // Ordering follows the enumeration order of the input. LinkedList.AddLast keeps
            // insertion order.
            return import;
        }

    }
}
