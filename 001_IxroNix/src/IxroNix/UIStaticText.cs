using UnityEngine.UI;

namespace IxroNix
{
    /// <summary>
    /// Text for labels that seldom change; after changing one, set ForceRebuild so its mesh and
    /// material are rebuilt.
    /// </summary>
    public class UIStaticText : Text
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
