/*
 * Internal enum of five conditions whose implicit values run from zero to four.
 */
namespace LitJson
{
    internal enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }
}
