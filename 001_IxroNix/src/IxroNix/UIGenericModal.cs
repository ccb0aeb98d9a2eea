/*
 * Drives a reusable dialog with an optional header, message, image and OK, Cancel and close
 * buttons. CreateModal instantiates a prefab, parents it under a given or found canvas, and calls
 * Init, which fills or hides each text, stores the callbacks and calls OpenWindow. Awake attaches
 * one listener per button that invokes whichever delegate is stored at click time, so Init can
 * swap handlers without registering listeners again. Every button reaches CloseWindow, which
 * passes true for OK and false otherwise to onFinished and then destroys the modal.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace IxroNix
{
    public class UIGenericModal : MonoBehaviour
    {
        [SerializeField]
        protected Button m_buttonOk;
        /// <summary>
        /// Found among the OK button's children in Awake, not serialized.
        /// </summary>
        protected UIStaticText m_buttonOkText;
        [SerializeField]
        protected Button m_buttonCancel;
        protected UIStaticText m_buttonCancelText;
        [SerializeField]
        protected Button m_buttonClose;
        [SerializeField]
        protected UIStaticText m_header;
        [SerializeField]
        protected UIStaticText m_message;
        [SerializeField]
        protected Image m_image;
        [SerializeField]
        protected bool m_disableImageOnNull = true;

        Action m_onOk;
        Action m_onCancel;
        Action m_onClose;
        Action<bool> m_onFinished;

        void Awake()
        {
            if (m_buttonOk != null)
            {
                m_buttonOkText = m_buttonOk.GetComponentInChildren<UIStaticText>();
                // The lambda reads m_onOk when clicked, so a click before Init does nothing.
                m_buttonOk.onClick.AddListener(() => m_onOk?.Invoke());
            }
            if (m_buttonCancel != null)
            {
                m_buttonCancelText = m_buttonCancel.GetComponentInChildren<UIStaticText>();
                m_buttonCancel.onClick.AddListener(() => m_onCancel?.Invoke());
            }
            if (m_buttonClose != null)
            {
                m_buttonClose.onClick.AddListener(() => m_onClose?.Invoke());
            }
        }


        /// <summary>
        /// Returns null when the prefab is null or its root has no UIGenericModal.
        /// </summary>
        public static UIGenericModal CreateModal(GameObject prefab, RectTransform parent = null, string header = null, string message = null, string okText = null, string cancelText = null, Sprite image = null, Action onOk = null, Action onCancel = null, Action onClose = null, Action<bool> onFinished = null)
        {
            if(prefab == null)
            {
                return null;
            }

            UIGenericModal modal = Instantiate(prefab).GetComponent<UIGenericModal>();
            if(modal == null)
            {
                return null;
            }

            RectTransform t = modal.GetComponent<RectTransform>();
            if (parent == null)
            {
                // With no parent given, the first Canvas that FindObjectOfType returns is used.
                parent = FindObjectOfType<Canvas>().GetComponent<RectTransform>();
            }
            // Passing false keeps the prefab's local layout values under the new parent; last
            // sibling draws the modal above the other children.
            t.SetParent(parent, false);
            t.SetAsLastSibling();
            modal.Init(header, message, okText, cancelText, image, onOk, onCancel, onClose, onFinished);

            return modal;
        }

        /// <summary>
        /// Each call replaces the handlers from earlier calls, because the delegates are reassigned
        /// before the new ones are added.
        /// </summary>
        public void Init(string header, string message, string okText, string cancelText, Sprite image, Action onOk, Action onCancel, Action onClose, Action<bool> onFinished)
        {
            SetTextOrDisable(m_header, null, header);
            SetTextOrDisable(m_message, null, message);
            if (m_buttonOk != null)
            {
                // Passing the button's object hides the whole button, not only its label, when its
                // text is null or empty.
                SetTextOrDisable(m_buttonOkText, m_buttonOk.gameObject,  okText);
            }
            if (m_buttonCancel != null)
            {
                SetTextOrDisable(m_buttonCancelText, m_buttonCancel.gameObject, cancelText);
            }

            // reset
            m_onOk = () => CloseWindow(true);
            // Cancel and close both report false. The built-in close is combined first, so
            // onFinished fires before the caller's handler, which still runs because Destroy waits
            // until the end of the frame.
            m_onCancel = () => CloseWindow(false);
            m_onClose = () => CloseWindow(false); 
            m_onFinished = null;

            // add actions
            m_onOk += onOk;
            m_onCancel += onCancel;
            m_onClose += onClose;
            m_onFinished += onFinished;

            if (m_image != null)
            {
                // A null sprite keeps the prefab's sprite unless m_disableImageOnNull hides the
                // image.
                if(image != null)
                {
                    m_image.sprite = image;   
                }
                else if(m_disableImageOnNull)
                {
                    m_image.gameObject.SetActive(false);
                }
            }

            OpenWindow();
        }

        /// <summary>
        /// Empty hook for subclasses, called last in Init once all content is set.
        /// </summary>
        protected virtual void OpenWindow()
        {

        }

        /// <summary>
        /// outcome is true only when reached through the OK button.
        /// </summary>
        protected virtual void CloseWindow(bool outcome)
        {
            if (m_onFinished != null)
            {
                m_onFinished.Invoke(outcome);
            }
            Destroy(gameObject);
        }

        /// <summary>
        /// Null or empty text hides go when it is given, otherwise the label's own object; a null
        /// label leaves everything as it is.
        /// </summary>
        void SetTextOrDisable(UIStaticText c, GameObject go, string s)
        {
            if(c != null)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    c.text = s;
                }
                else
                {
                    if(go == null)
                    {
                        c.gameObject.SetActive(false);
                    }
                    else
                    {
                        go.SetActive(false);
                    }
                }
            }
        }
    }
}
