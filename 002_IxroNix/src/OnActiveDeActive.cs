/*
 * Sets listed GameObjects active or inactive when this component is enabled or disabled, with each
 * entry giving its own target state. Null entries and entries without a GameObject are skipped.
 */
using UnityEngine;

public class OnActiveDeActive : MonoBehaviour {
    [System.Serializable]
    public class ActiveDeActiveObject
    {
        public GameObject gameObject;
        /// <summary>
        /// Target state passed to SetActive, not a toggle.
        /// </summary>
        public bool enabelObject;
    }

    public ActiveDeActiveObject[] OnEnableObject;
    public ActiveDeActiveObject[] OnDisableObject;

	void OnEnable () {
        for(int i = 0; i < OnEnableObject.Length; i++)
        {
            if(OnEnableObject[i]!=null && OnEnableObject[i].gameObject!=null)
            OnEnableObject[i].gameObject.SetActive(OnEnableObject[i].enabelObject);
        }
	}

    void OnDisable()
    {
        for (int i = 0; i < OnDisableObject.Length; i++)
        {
            if (OnDisableObject[i] != null && OnDisableObject[i].gameObject != null)
            OnDisableObject[i].gameObject.SetActive(OnDisableObject[i].enabelObject);
        }
    }
}
