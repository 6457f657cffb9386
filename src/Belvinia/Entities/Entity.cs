/*
 * Abstract base for API entities, providing JSON conversion, deep cloning and change detection one
 * property at a time. ToJSON and ToJSONSkipNulls both go through ToDictionary, which subclasses
 * may override with explicit field lists. The default ToDictionary reflects over public properties
 * and skips those marked JsonIgnore. AddValueToDictionary is the shared step: it drops nulls on
 * request and recursively turns nested entities and lists into dictionaries and lists.
 * GetDifferences drives Equals, and ComparisionUtils also uses it for entity elements inside
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using Belvinia.Request;

using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace Belvinia.Entities {
    [Serializable]
    public abstract class Entity : ICloneable, IEquatable<Entity> {
        protected Entity() { }

        [JsonIgnore]
        public abstract string ID { get; set; }

        /// <summary>
        /// Keeps null values, so every property listed by ToDictionary appears in the output.
        /// </summary>
        public virtual string ToJSON() {
            return JSONConverter.ToJSON(ToDictionary());
        }

        /// <summary>
        /// Creates JSON from Entity with non-null values only.
        /// This is a must for the PATCH operations, as API will assign 'null' string values for null objects passed in the body.
        /// </summary>
        public virtual string ToJSONSkipNulls() {
            return JSONConverter.ToJSON(ToDictionary(true));
        }

        public virtual Dictionary<string, object> ToDictionary(bool skipNulls = false) {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            Type type = this.GetType();
            // Properties carrying JsonIgnore, checked with inheritance, are left out. The rest are
            // read by reflection in the order that GetProperties returns them.
            foreach(PropertyInfo prop in type.GetProperties()) {
                if(Attribute.IsDefined(prop, typeof(JsonIgnoreAttribute), true)) {
                    continue;
                }
                object value = prop.GetValue(this, null);
                AddValueToDictionary(prop.Name, value, skipNulls, ref dict);
            }
            return dict;
        }

        #region ICloneable & IEquatable
        /// <summary>
        /// Makes a deep copy through a binary serialization round trip in memory, so the runtime
        /// type and nested objects are copied too. Every type in the object graph must be marked
        /// serializable, or Serialize throws.
        /// </summary>
        public object Clone() {
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, this);
            stream.Seek(0, SeekOrigin.Begin);
            Entity clone = (Entity)formatter.Deserialize(stream);
            return clone;
        }

        /// <summary>
        /// Checks that the argument is of the same type as this instance.
        /// </summary>
        /// <param name="entityToApply"></param>
        public void ApplyUpdate(Entity entityToApply) {
            if (this.GetType() != entityToApply.GetType()) {
                throw new InvalidSDKUsageException("Can't use this method with argument of different type");
            }

            PropertyInfo[] thisProperies = this.GetType().GetProperties();
        }
        

        /// <summary>
        /// Retrieves Entity instance which consists only of differing properties from updated argument. Entities must be of the same type.
        /// </summary>
        /// <param name="updated"></param>
        /// <returns>New instance of current Entity with only updated properties or null if there were no change.</returns>
        public Object GetDifferences(Entity updated) {
            // Throws rather than compare entities of different runtime types; a null updated
            // argument fails at its GetType call.
            if(this.GetType() != updated.GetType()) {
                throw new InvalidSDKUsageException("Can't use GetDifferences on different types");
            }

            PropertyInfo[] origPropeties = this.GetType().GetProperties();
            Entity diff = null;
            // Every public property is compared, including JsonIgnore ones such as ID, so a change
            // of ID also counts as a difference.
            foreach (PropertyInfo prop in origPropeties) {
                object orgValue = prop.GetValue(this, null),
                    upValue = prop.GetValue(updated, null);
                bool isDifferent = false;
                // This check only covers properties whose declared type derives directly from
                // Entity. A null on one side counts as a difference through a non-null marker,
                // while null on both sides counts as no difference.
                if (typeof(Entity) == prop.PropertyType.BaseType) {
                    object nestedEntityDiff = (orgValue == null || upValue == null)
                        ? (orgValue == upValue ? null : (object)true)
                        : (orgValue as Entity).GetDifferences(upValue as Entity);
                    if (nestedEntityDiff != null) {
                        isDifferent = true;
                    }
                } else if(prop.PropertyType.Equals(typeof(PropertyCollection))) {
                    PropertyCollection orgCollection = orgValue as PropertyCollection,
                                       upCollection = upValue as PropertyCollection;
                    if(orgCollection != null && !orgCollection.Equals(upCollection)) {
                        isDifferent = true;
                    } else if(orgCollection == null && upCollection !=null) {
                        isDifferent = true;
                    }
                } else if(orgValue is ICollection) {
                    if(!ComparisionUtils.AreCollectionsSame(orgValue as ICollection, upValue as ICollection)) {
                        isDifferent = true;
                    }
                } else if(orgValue == null && upValue != null) {
                    isDifferent = true;
                } else if(orgValue != null && !orgValue.Equals(upValue)) {
                    isDifferent = true;
                }

                // The diff is created only when the first difference is found, using the type's
                // parameterless constructor, and it receives only the changed values. For example,
                // if only name changed, diff.name holds the new name and every other property
                // keeps its constructor default.
                if(isDifferent) {
                    if(diff == null) {
                        diff = Activator.CreateInstance(this.GetType()) as Entity;
                    }
                    prop.SetValue(diff, upValue, null);
                }
            }

            // Null means that no property differed; Equals relies on this.
            return diff;
        }

        /// <summary>
        /// Equality means that GetDifferences finds no differing property, so entities of different
        /// types reach that method's exception instead of returning false.
        /// </summary>
        public bool Equals(Entity e) {            
            if(this.GetDifferences(e) == null) { 
                return true;
            }
            return false;
        }
        #endregion;

        /// <summary>
        /// Recursively converts nested entities into dictionaries and any IList into a List of
        /// converted items, passing skipNulls down. Other values, including collections that are
        /// not lists, are returned unchanged.
        /// </summary>
        private object _toDictionaryValue(object value, bool skipNulls = false) {
            if(value is Entity) {
                return (value as Entity).ToDictionary(skipNulls);
            } else if(value is IList) {
                List<object> cache = new List<object>();
                foreach(object item in value as IList) {
                    cache.Add(_toDictionaryValue(item, skipNulls));
                }
                return cache;
            } else {
                return value;
            }
        }

        /// <summary>
        /// Writes through the indexer, so a repeated key overwrites the earlier value instead of
        /// throwing. With skipNulls true, a null value leaves the key absent.
        /// </summary>
        protected void AddValueToDictionary(string key, object value, bool skipNulls, ref Dictionary<string, object> dict) {
            if (!skipNulls || value != null) {
                dict[key] = _toDictionaryValue(value, skipNulls);
            }
        }
    }
}
