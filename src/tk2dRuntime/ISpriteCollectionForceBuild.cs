using UnityEngine;

namespace tk2dRuntime
{
    /// <summary>
    /// Used to force the build SpriteCollection in non-tk2dSpriteCollection building contexts.
    /// </summary>
	public interface ISpriteCollectionForceBuild
	{
        /// <summary>
        /// Check whether this ISpriteCollectionForceBuild object instance actually uses a specific SpriteCollectionData reference.
        /// This is before ForceBuild() has been called.
        /// </summary>
        bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);

        /// <summary>
        /// Forces the build of this ISpriteCollectionForceBuild reference. 
        /// This can only be called from the Editor.
        /// </summary>
		void ForceBuild();
	}
}
