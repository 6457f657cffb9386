/*
 * Declares a class with no fields, state or behaviour beyond a parameterless constructor.
 */
namespace Belvinia.Services
{
    /// <summary>
    /// StateMachineService
    /// </summary>
    public class StateMachineService
    {
        public StateMachineService()
        {
        }
    }
}
