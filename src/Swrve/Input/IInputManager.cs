/*
 * Puts mouse button state and pointer position queries behind an interface.
 */
using UnityEngine;

namespace Swrve.Input
{
    public interface IInputManager
    {
        bool GetMouseButtonUp(int buttonId);

        bool GetMouseButtonDown(int buttonId);

        Vector3 GetMousePosition();
    }
}
