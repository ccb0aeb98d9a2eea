/*
 * Connects a download screen to the AssetBundleManager singleton. On start it can clear Unity's
 * cache, then it hands the manager the window, start button, error window and spinner objects.
 * Each frame it copies the manager's status text, progress and size into the labels and slider.
 * Button handlers pass start, retry, cache clearing and window showing to the manager, or load a
 * scene by name.
 */
using IxroNix;
using UnityEngine;
using UnityEngine.UI;


public class AssetbundleDownloadWindowUI : MonoBehaviour {
	public Text assetBundleText;
	public Text assetBundleDownloadProcent;
	public Text errorText;
	public Text sizeText;
	public Slider assetBundleDownloadProcentBar;
	public GameObject downloadWindow;
	public GameObject startBtn;
	public GameObject errorWindow;
	public GameObject spinning;
	private string progressLabelText=string.Empty;
	public bool cleanCacheOnStart;

	// Use this for initialization
	void Start () {
		if (cleanCacheOnStart) {

			Caching.CleanCache();
		}
		SingletonBehaviour<AssetBundleManager>.Instance.setdownloadWindow (downloadWindow);
		SingletonBehaviour<AssetBundleManager>.Instance.setStartBtn (startBtn);
		AssetBundleManager tempAB = SingletonBehaviour<AssetBundleManager>.Instance;
		SingletonBehaviour<AssetBundleManager>.Instance.setErrorWindow (errorWindow); 
		SingletonBehaviour<AssetBundleManager>.Instance.setAliveWindow (spinning);
	}
	
	// Update is called once per frame
	void Update () {
		assetBundleText.text = SingletonBehaviour<AssetBundleManager> .Instance.GetDownloadText.ToUpper ();
		// Progress is a 0..1 value shown as a whole percent followed by the grey status text, so
		// 0.456 becomes "46%". While the composed text contains ERROR the label is left unchanged
		// and keeps the last non-error progress, while errorText below always shows the status.
		progressLabelText=(SingletonBehaviour<AssetBundleManager>.Instance.GetDownloadProcent * 100).ToString ("F0") + "%   <color=#c0c0c0ff>" + SingletonBehaviour<AssetBundleManager>.Instance.GetDownloadText.ToUpper () + "</color>";
		if(!progressLabelText.Contains("ERROR")){
			assetBundleDownloadProcent.text = progressLabelText;
		}
		assetBundleDownloadProcentBar.value = SingletonBehaviour<AssetBundleManager>.Instance.GetDownloadProcent;
		errorText.text=SingletonBehaviour<AssetBundleManager>.Instance.GetDownloadText.ToUpper();

		sizeText.text = SingletonBehaviour<AssetBundleManager>.Instance.GetDownloadSizeText.ToUpper ();
	}


	public void btnStartDownloading(){
		SingletonBehaviour<AssetBundleManager>.Instance.StartDownloadAndLoadAssetBundle ();
	}

	public void btnRetry(){
		SingletonBehaviour<AssetBundleManager> .Instance.ReStartAssetBundelLevel();
		// Scenes are loaded by name, so renaming the LoadAssetbundle or Main_8toGlory scenes in
		// the build settings breaks these buttons.
		Application.LoadLevel ("LoadAssetbundle");

	}
	public void clearCash(){
		SingletonBehaviour<AssetBundleManager>.Instance.CleanCache ();
	
	}
	public void ShowDowanloadScreen(){
		SingletonBehaviour<AssetBundleManager>.Instance.ShowDownloadWindow ();
	}

	public void StartGame(){


		Application.LoadLevel("Main_8toGlory");

	}
}
