/*
 * Connects the FAQ and contact buttons to the HelpshiftManager singleton and, in Awake, subscribes
 * to its new-message event, whose handler only writes a log line.
 */
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class HelpPanel : BasePanelUI
{
    public Button faqButton;
    public Button contactButton;

    private void Awake()
    {
        SingletonBehaviour<HelpshiftManager>.Instance.OnNewMessage += OnNewMessage;
        faqButton.onClick.AddListener(OnFAQ);
        contactButton.onClick.AddListener(OnContact);
    }

    void OnNewMessage()
    {
        Debug.Log("New Message!");
    }

    void OnFAQ ()
    {
        SingletonBehaviour<HelpshiftManager>.Instance.OnFAQ();
    }

    void OnContact()
    {
        SingletonBehaviour<HelpshiftManager>.Instance.OnContact();
    }
}
