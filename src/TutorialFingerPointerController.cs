/*
 * Shows one of the pointer objects in `pointer`, picked by casting FingerPointerType to an array
 * index, and passes move, fade, visibility and tween-stop calls to the current one. Init should
 * run first so PointerType matches the only active pointer.
 */
using UnityEngine;
using System;

public class TutorialFingerPointerController : MonoBehaviour
{
    private FingerPointerType _pointerType;

    /// <summary>
    /// Slot i must hold the pointer for FingerPointerType value i; a type value outside the array's
    /// length throws.
    /// </summary>
    public FingerPointer[] pointer = new FingerPointer[4];

    public FingerPointerType PointerType
    {
        set 
        {
            _pointerType = value;
        }

        get { return _pointerType; }
    }

    private void Start()
    {
    }

    private FingerPointer GetCurrentPointer
    {
        get
        {
            return pointer[(int)PointerType];
        }
    }

    public void EnableMove(bool enable)
    {
        if (enable)
        {
            GetCurrentPointer.StartMove();
        }
        else
        {
            GetCurrentPointer.StopMove();
        }
    }

    public void Init(FingerPointerType pointerType, bool doMove = true)
    {
        PointerType = pointerType;
        SetPointerType(pointerType);

        // Starts or stops movement on the newly chosen pointer only; the others are simply
        // deactivated.
        EnableMove(doMove);
    }

    private void SetPointerType(FingerPointerType pointerType)
    {
        // Turns on the pointer at the type's index and turns every other one off.
        for (int i = 0; i < pointer.Length; i++)
        {
            if (pointerType == (FingerPointerType)i)
            {
                pointer[i].gameObject.SetActive(true);
            }
            else
            {
                pointer[i].gameObject.SetActive(false);
            }
        }
    }

    public void FadeOut(Action OnFinishedCallback)
    {
        GetCurrentPointer.FadeOut(OnFinishedCallback);
    }

    public void SetPointerVisible()
    {
        GetCurrentPointer.OnAlphaValueUpdate(1.0f);
    }

    public void StopItween()
    {
        GetCurrentPointer.StopItween();
    }

    private void Update()
    {

    }
}
