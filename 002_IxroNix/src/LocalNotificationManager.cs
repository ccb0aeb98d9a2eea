/*
 * A singleton that requires a NotificationRegister instance to exist when it initializes, before
 * running the base initialization.
 */
using System.Collections.Generic;
using IxroNix;
using UnityEngine;

class LocalNotificationManager : SingletonBehaviour<LocalNotificationManager>
{
	private const string playerPrefsString = "scheduledNotifications";

	private List<string> scheduledNotifications;

	protected override void Init()
	{
		SingletonBehaviour<NotificationRegister>.AssertInstance();

		base.Init();
	}


	private void OnEnable()
	{
	}
}
