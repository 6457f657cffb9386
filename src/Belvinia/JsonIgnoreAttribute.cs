/*
 * Marker attribute limited to properties. The entities put it on computed members such as ID,
 * TypeInFilter, Prices and AddedValues.
 */
using System;

namespace Belvinia
{
    [AttributeUsage(AttributeTargets.Property)]
    public class JsonIgnoreAttribute : Attribute
    {
        #region Constructor

        public JsonIgnoreAttribute()
        {

        }
        #endregion

    }
}
