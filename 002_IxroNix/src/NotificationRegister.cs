/*
 * Internal singleton component with no members beyond what SingletonBehaviour provides.
 */
using UnityEngine;


internal class NotificationRegister : SingletonBehaviour<NotificationRegister>{
}
