/*
 * A spinning loading overlay with a static pool of hidden instances kept for reuse.
 * StartLoadingPanel takes a pooled panel if one is left, otherwise it instantiates the prefab;
 * either way it parents the panel under the target, draws it on top, sets the text and fades it
 * in. Stop cancels any running fade, fades the panel out, then puts it back in the pool and
 * deactivates it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UtilityLoadingPanel : MonoBehaviour
{
    /// <summary>
    /// Static, so it outlives scenes; pooled panels can be destroyed along with their parents,
    /// which is why entries are purged before use.
    /// </summary>
    private static List<UtilityLoadingPanel> disabledLoadingPanels;

    public Image spinnerCW;
    public Image spinnerCCW;
    public Text loadingDescription;
    private CanvasGroup background;
    public float fadeTime = 0.2f;

    public static UtilityLoadingPanel StartLoadingPanel(string description, Transform target)
    {
        UtilityLoadingPanel panel = null;
        // Unity's overloaded == treats destroyed objects as null, so this drops panels that were
        // destroyed while pooled.
        if (disabledLoadingPanels != null) disabledLoadingPanels.RemoveAll(p => p == null);
        if (disabledLoadingPanels != null && disabledLoadingPanels.Count >= 1)
        {
            panel = disabledLoadingPanels[0];
            disabledLoadingPanels.RemoveAt(0);
            panel.transform.SetParent(target, false);
            // Reactivated before the fade starts, because a coroutine can't be started on an
            // inactive object.
            panel.gameObject.SetActive(true);
            panel.transform.SetAsLastSibling();
            panel.loadingDescription.text = description;
            panel.StartCoroutine(panel.Fade(1f));
            return panel;
        }
        GameObject go = Instantiate(AssetBundleManager.Instance.GetGameObjectAsset("Prefabs/UtilityPanels/UtilityLoadingPanel"));
        panel = go.GetComponent<UtilityLoadingPanel>();
        panel.transform.SetParent(target, false);
        panel.transform.SetAsLastSibling();
        panel.loadingDescription.text = description;
        panel.StartCoroutine(panel.Fade(1f));
        return panel;
    }

    public void Awake()
    {
        background = GetComponent<CanvasGroup>();
        background.alpha = 0f;
    }

    private IEnumerator Fade(float to)
    {
        float from = background.alpha;
        float t = 0f;
        float endTime = Time.time + fadeTime;
        while(Time.time < endTime)
        {
            // t runs from 0 to 1 over fadeTime; with fadeTime 0.2, at 0.05 s in, (0.15 / 0.2) =
            // 0.75 remains, so t = 0.25.
            t = 1 - Mathf.Clamp01((endTime - Time.time) / fadeTime);
            background.alpha = Mathf.Lerp(from, to, t);
            yield return null;
        }
        background.alpha = to;
    }

    private IEnumerator FadeOutAndKill()
    {
        yield return Fade(0f);
        if (disabledLoadingPanels == null)
        {
            disabledLoadingPanels = new List<UtilityLoadingPanel>();
        }
        disabledLoadingPanels.Add(this);
        gameObject.SetActive(false);
    }

    void Update()
    {
        spinnerCW.transform.Rotate(Vector3.forward, 200 * Time.deltaTime);
        spinnerCCW.transform.Rotate(Vector3.forward, -360 * Time.deltaTime);
    }

    public void Stop()
    {
        // Stops a fade-in that may still be running so that it can't fight the fade-out.
        StopAllCoroutines();
        StartCoroutine(FadeOutAndKill());
    }
}
