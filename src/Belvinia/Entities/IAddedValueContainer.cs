/*
 * Declares a contract for types that expose a list of AddedValue entries.
 */
using System.Collections.Generic;

namespace Belvinia.Entities
{
    public interface IAddedValueContainer
    {
        List<AddedValue> AddedValues { get; }
    }
}
