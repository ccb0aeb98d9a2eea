/*
 * Singleton that keeps four notification flags, a master switch and three category switches,
 * persisted as one JSON string under a single PlayerPrefs key. Flags are loaded before the base
 * Init runs, each toggle writes all four flags back, and category queries read false while the
 * master switch is off.
 */
using UnityEngine;
using IxroNix;
using PlayFab;


internal class EightToGlorySettings : SingletonBehaviour<EightToGlorySettings> {

	private const string playerPrefsKey = "EightToGlorySettings";

	private bool EnableNotifications = true;
	private bool EnableReturningEventNotifications = true;
	private bool EnableSpecialEventNotifications = true;
	private bool EnableGALBEVIANotifications = true;


	protected override void Init() {
		// Loading first means the saved flags are in place before Instance becomes reachable.
		LoadSavedData();
		base.Init(); //This function sets Instance
	}

	void SaveData() {
		JSONObject NotificationSettings = new JSONObject();
		NotificationSettings.AddField("EnableNotifications", EnableNotifications);
		NotificationSettings.AddField("EnableReturningEventNotifications", EnableReturningEventNotifications);
		NotificationSettings.AddField("EnableSpecialEventNotifications", EnableSpecialEventNotifications);
		NotificationSettings.AddField("EnableGALBEVIANotifications", EnableGALBEVIANotifications);
		// The whole object is rewritten on every toggle, so the stored string always holds all
		// four fields.
		IxroNix.PlayerPrefs.SetString(playerPrefsKey, NotificationSettings.ToString());
	}
	void LoadSavedData() {
		string NotificationSettingsString = IxroNix.PlayerPrefs.GetString(playerPrefsKey);
		// With nothing stored, every flag keeps its default of true.
		if (!string.IsNullOrEmpty(NotificationSettingsString)) {
			JSONObject NotificationSettings = new JSONObject(NotificationSettingsString);
			EnableNotifications = NotificationSettings["EnableNotifications"].boolValue;
			EnableReturningEventNotifications = NotificationSettings["EnableReturningEventNotifications"].boolValue;
			EnableSpecialEventNotifications = NotificationSettings["EnableSpecialEventNotifications"].boolValue;
			EnableGALBEVIANotifications = NotificationSettings["EnableGALBEVIANotifications"].boolValue;
		}
	}

	public void ToggleNotifications(bool togglestate) {
		EnableNotifications = togglestate;
		SaveData();
	}
	public void ToggleReturningNotifications(bool togglestate) {
		EnableReturningEventNotifications = togglestate;
		SaveData();
	}
	public void ToggleSpecialEventNotifications(bool togglestate) {
		EnableSpecialEventNotifications = togglestate;
		SaveData();
	}
	public void ToggleGALBEVIANotifications(bool togglestate) {
		EnableGALBEVIANotifications = togglestate;
		SaveData();
	}

	public bool IsNotificationsEnabled() {
		return EnableNotifications;
	}
	public bool IsReturningEventNotificationsEnabled() {
		// Category flags keep their own stored value: master off with the category on reads false,
		// and switching the master back on returns true again without touching the category flag.
		return EnableNotifications ? EnableReturningEventNotifications : false;
	}
	public bool IsSpecialEventNotificationsEnabled() {
		return EnableNotifications ? EnableSpecialEventNotifications : false;
	}
	public bool IsGALBEVIANotificationsEnabled() {
		return EnableNotifications ? EnableGALBEVIANotifications : false;
	}
}
