/*
 * Declares thread entry delegates, one taking an object argument and one taking none.
 */
namespace LegacySystem
{
	public delegate void ParameterizedThreadStart(object target);

	public delegate void ThreadStart();
}
