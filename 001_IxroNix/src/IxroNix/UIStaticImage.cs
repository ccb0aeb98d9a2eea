using UnityEngine.UI;

namespace IxroNix
{
    /// <summary>
    /// Image for graphics that seldom change; after changing one, set ForceRebuild so its mesh and
    /// material are rebuilt.
    /// </summary>
    public class UIStaticImage : Image
    {
        private bool forceRebuild;

        public bool ForceRebuild
        {
            get { return forceRebuild; }
            set
            {
                forceRebuild = value;
                if (value)
                {
                    SetVerticesDirty();
                    SetMaterialDirty();
                }
            }
        }
    }
}
