using Belvinia.Entities;
using Belvinia.Request;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belvinia.Services
{
    /// <summary>
    /// Service class to mange resources served by the game server.
    /// Resources are app meant for machine use, no humnan readable output
    /// </summary>
    public class ResourcesService : BelviniaService, IResourcesService
    {
        /// <summary>
        /// Singleton standard instance
        /// </summary>
        private static IResourcesService _instance = null;

        /// <summary>
        /// Constructor that initializes as singleton
        /// </summary>
        public ResourcesService()
        {
            // Takes the shared session holder. All resource queries are scoped to the logged-in
            // application.
            SessionsService = Services.SessionsService.Instance;
        }

        /// <summary>
        /// Yields an instance of the service.
        /// </summary>
        public static IResourcesService Instance
        {
            get
            {
                // Lazy singleton without locking. The first access is expected from a single
                // thread.
                if (_instance == null) _instance = new ResourcesService();
                return _instance;
            }
        }
       
        /// <summary>
        /// Resets the singleton. New instance created if requested later.
        /// </summary>
        public static void ResetInstance()
        {
            // After a reset, the next Instance re-reads SessionsService.Instance.
            _instance = null;
        }

        protected override string BaseServiceUri
        {
            get { return "resources"; }
        }

        /// <summary>
        /// Performs a synchronous get request on @resources/ endpoint.
        /// The criteria is supplemented with the application_id and resource_type from the TResource parameter to filter for relevant resources.
        /// You can choose to ignore the resource_type if you only filter len the 'required resource type's properties, a vital parameter of the TResource class instance.
        /// </summary>
        /// <param name="criteria">Entity filter criteria, application_id and resource_type from TResource are supplemented automatically</param>
        /// <param name="callback">Success callback</param>
        /// <param name="errorCallback">A callback to invoke if any service error has occurred</param>
        public void Get<TResource>(Criteria criteria, Action<TResource[]> callback, Action<Exception> errorCallback = null) where TResource : Resource, new()
        {
            // Returns null after already reporting the problem to errorCallback. The early return
            // below must stay so no request is sent.
            criteria = _addRequiredBaseFilters<TResource>(criteria, errorCallback);
            if (criteria == null) return;

            Get(criteria, text =>
            {
                // The server pre-filters by version <= GameVersion. The client then keeps only the
                // newest match per label.
                callback(_filterVersions(EntityFactory<TResource>.CreateArray(text)));
            }, errorCallback);
        }

        /// <summary>
        /// Supplements _addRequiredBaseFilters with name filter
        /// Performs a synchronous get request on @resources/ endpoint.
        /// The criteria is supplemented with the application_id and resource_type from the TResource parameter to filter for relevant resources.
        /// You can choose to ignore the resource_type if you only filter by the 'required resource type'. 
        /// The required resource type ist supplemented by the TResource class as a vital parameter of its class instance.
        /// </summary>
        /// <param name="criteria">Entity filter criteria, application_id and resource_type from TResource are supplemented automatically</param>
        /// <param name="callback">Success callback</param>
        /// <param name="errorCallback">A callback to invoke if any service error has occurred</param>
        public void GetSingle<TResource>(Criteria criteria, Action<TResource> callback, Action<Exception> errorCallback = null) where TResource : Resource, new()
        {
            Get<TResource>(criteria, (resources) =>
            {
                // An empty or null result is reported as "Resource not found" through
                // errorCallback. The success callback is not called.
                if (resources == null || resources.Length == 0)
                    CallbackTools.NotifyError(new UndefinedObjectException("Resource not found", null), errorCallback);
                else
                    callback(resources[0]);
            }, errorCallback);
        }

        /// <summary>
        /// Get resources where 'user' defined 'name' column matches
        /// </summary>
        /// <param name="label">The name labeling a resource</param>
        public void GetByLabel<TResource>(string label, Action<TResource[]> callback, Action<Exception> errorCallback = null) where TResource : Resource, new()
        {
            // A null or empty label has already been reported. Null means stop here.
            Criteria criteria = _createGetByLabelCriteria(label, errorCallback);
            if (criteria == null) return;
            Get(criteria, callback, errorCallback);
        }

        /// <summary>
        /// if more than one resource exists with given name, only returns one 
        /// </summary>
        /// <param name="label">The human readable name labeling one resource</param>
        public void GetSingleByLabel<TResource>(string label, Action<TResource> callback, Action<Exception> errorCallback = null) where TResource : Resource, new()
        {
            Criteria criteria = _createGetByLabelCriteria(label, errorCallback);
            if (criteria == null) return;
            GetSingle(criteria, callback, errorCallback);
        }

        private static Criteria _createGetByLabelCriteria(string label, Action<Exception> errorCallback)
        {
            // Label must be non-empty before any filter is built.
            if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(label, "label", errorCallback)) return null;
            Criteria criteria = new Criteria();
            criteria.Filters.AddSimpleValueFilter("label", label);
            return criteria;

        }

        /// <summary>
        ///  Adds unchangeable base Filters (application_id,resource_type), so only app releventend and type relevant resources are returned
        ///  Adds added softFilter - usable paretameta anytype is possible!
        /// </summary>
        protected Criteria _addRequiredBaseFilters<TResource>(Criteria criteria, Action<Exception> errorCallback = null,
            bool ignoreResourceType = false) where TResource : Resource, new()
        {
            // The caller's Criteria object is changed in place. It must not be null.
            if (!ValidatorTools.ArgumentIsNotNull(criteria, "criteria", errorCallback))
                return null;
            // application_id is read from CurrentSession, so the session check must come before
            // that line.
            if (!checkSession(errorCallback))
                return null;
            criteria.Filters.AddSimpleValueFilter("application_id", SessionsService.CurrentSession.application_id);
            // ignoreResourceType lets a subclass query across resource types. The public Get
            // always passes false.
            if (!ignoreResourceType) criteria.Filters.AddSimpleValueFilter("resource_type", new TResource().TypeInFilter);

            // With no GameVersion set, no version filter is added. _filterVersions then treats
            // every version as eligible.
            if (Settings.GameVersion != null)
            {
                criteria.Filters.Add("version", new Criteria.Filter
                {
                    Value = Settings.GameVersion,
                    Operator = Criteria.Filter.Operators.lesser_equals
                });
            }

            return criteria;
        }

        /// <summary>
        ///  All versions with same label & currentplayer_group are filtered  for largest version number below Setting.GameVersion, smaller eqal
        /// </summary>
        private TResource[] _filterVersions<TResource>(TResource[] resources) where TResource : Resource, new()
        {
            // Double.MaxValue stands for "no version limit" when GameVersion is null.
            double minVersion = Double.MaxValue;
            if (Settings.GameVersion != null)
            {
                // GameVersion is parsed as a double. A value like "1.2.3" is not a valid double
                // and throws here.
                minVersion = Convert.ToDouble(Settings.GameVersion, System.Globalization.CultureInfo.InvariantCulture);
            }

            // sort by resourceLabels
            Dictionary<string, List<TResource>> sortIntoEarlierVersionsByName = new Dictionary<string, List<TResource>>();
            // Groups by label and drops anything above the limit. For example, with GameVersion
            // "1.2" and label "map" at versions 1.0, 1.1 and 1.3, the group keeps 1.0 and 1.1.
            foreach (TResource resource in resources)
            {
                //  if relevant load
                if (resource.Version <= minVersion)
                {
                    
                    //  sort into resouce blocks by resource's label
                    if (!sortIntoEarlierVersionsByName.ContainsKey(resource.label))
                        sortIntoEarlierVersionsByName[resource.label] = new List<TResource>();
                    // Labels are dictionary keys, so each label yields exactly one result later.
                    sortIntoEarlierVersionsByName[resource.label].Add(resource);
                }
            }

            
            // sort blocks ascending by versions
            foreach (KeyValuePair<string, List<TResource>> resourcesByBlockName in sortIntoEarlierVersionsByName)
            {
                // Ascending sort, so that Last() below is the highest allowed version.
                resourcesByBlockName.Value.Sort((x, y) =>
                {
                    return x.Version.CompareTo(y.Version);
                });
            }

            // One resource per label. In the example above, "map" resolves to version 1.1.
            List<TResource> bestSuitedResources = new List<TResource>();
            foreach (KeyValuePair<string, List<TResource>> resourcesByBlockName in sortIntoEarlierVersionsByName)
            {
                // select highest below minVersion
                bestSuitedResources.Add(resourcesByBlockName.Value.Last());
            }

            // An empty input, or one where every version is too new, gives an empty array.
            // GetSingle turns that into "Resource not found".
            return bestSuitedResources.ToArray();
        }


        /// <summary>
        /// Explicit interface property so callers can swap the session holder the resource queries
        /// use.
        /// </summary>
        ISessionsService IResourcesService.SessionsService
        {
            get { return this.SessionsService; }
            set { this.SessionsService = value; }
        }
    }
}
