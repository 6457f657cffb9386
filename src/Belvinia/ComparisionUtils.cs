/*
 * Deep comparison of two untyped collections, used by entity diffing to decide whether a
 * collection-valued property changed. Elements are compared pairwise in enumeration order, so the
 * same contents in a different order count as different. Nested collections recurse, and Entity
 * elements defer to their own difference check. Value-type elements are compared as string-keyed
 * pairs where they can be cast to one.
 */
using System.Collections;
using Belvinia.Entities;

namespace Belvinia {
    public class ComparisionUtils {
        /// <summary>
        /// Two nulls are equal and one null is not. Otherwise the counts must match before any
        /// element is compared.
        /// </summary>
        public static bool AreCollectionsSame(ICollection original, ICollection updated) {
            if (updated == null && original == null) {
                return true;
            }
            if (updated == null && original != null) {
                return false;
            }
            if (updated != null && original == null) {
                return false;
            }

            IEnumerator origEnum = original.GetEnumerator(),
                        updateEnum = updated.GetEnumerator();

            // Both enumerators are advanced once up front, so Current holds the first element
            // inside the loop. For two empty collections the loop body never runs and the result
            // is true.
            origEnum.MoveNext();
            updateEnum.MoveNext();
            if (original.Count != updated.Count) {
                return false;
            }
            for (int i = 0; i < original.Count; i++) {
                // Reference equality is a shortcut that also treats two null elements as equal.
                // Boxed value types are separate references, so they fall through to the checks
                // below.
                if (origEnum.Current == updateEnum.Current) {
                    continue;
                }
                ICollection origCol = null,
                            updCol = null;
                origCol = origEnum.Current as ICollection;
                updCol = updateEnum.Current as ICollection;

                if (origCol != null && updCol != null) //they're both collections
				{
                    if (!AreCollectionsSame(origCol, updCol)) {
                        return false;
                    }
                } else {
                    // A null on only one side is a difference; the case where both are null was
                    // already handled by the reference check above.
                    if (origEnum.Current == null || updateEnum.Current == null) {
                        return false;
                    }
                    // Elements of different runtime types are unequal even if Equals would accept
                    // them, for example a boxed int 1 against a boxed long 1.
                    System.Type origType = origEnum.Current.GetType();
                    System.Type upCom = updateEnum.Current.GetType();
                    if (origType != upCom) {
                        return false;
                    }
                    if (origEnum.Current == null && updateEnum.Current != null) {
                        return false;
                    }
                    // Entities are equal only when GetDifferences finds no changed property.
                    if (origType.IsSubclassOf(typeof(Entity))) {
                        Entity originalEntity = null,
                               updatedEntity = null;
                        originalEntity = origEnum.Current as Entity;
                        updatedEntity = updateEnum.Current as Entity;
                        if (originalEntity.GetDifferences(updatedEntity) != null) {
                            return false;
                        }
                    } else if (origType.IsValueType && upCom.IsValueType) { //original and updated are both types.KeyValue (special value types)
                        if (!areKeyValuePairsEqual(origEnum.Current, updateEnum.Current)) {
                            return false;
                        }
                    } else if (!origEnum.Current.Equals(updateEnum.Current)) {
                        return false;
                    }
                }
                // Advances both sides together, so the next iteration compares the next pair.
                origEnum.MoveNext();
                updateEnum.MoveNext();
            }
            return true;
        }

        /// <summary>
        /// Treats both values as KeyValuePair&lt;string, object&gt;. Keys are compared by string
        /// equality, and values with object.Equals, so two null values match. Any other value type
        /// makes the cast throw, and the method then falls back to plain Equals; for example, boxed
        /// 3 and boxed 3 give true.
        /// </summary>
        private static bool areKeyValuePairsEqual(object first, object second) {
            try {
                System.Collections.Generic.KeyValuePair<string, object> fKVP = (System.Collections.Generic.KeyValuePair<string, object>)first;
                System.Collections.Generic.KeyValuePair<string, object> sKVP = (System.Collections.Generic.KeyValuePair<string, object>)second;

                if (fKVP.Key != sKVP.Key) {
                    return false;
                }
                if (!object.Equals(fKVP.Value, sKVP.Value)) {
                    return false;
                }
                return true;
            } catch (System.InvalidCastException) {
                return first.Equals(second);
            }

        }
    }
}
