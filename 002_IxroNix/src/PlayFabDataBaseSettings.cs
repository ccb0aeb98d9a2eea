/*
 * Asset, created from the IxroNix menu, that stores a PlayFab title ID.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PlayFabDataBaseSettings", menuName = "IxroNix/PlayFabDataBaseSettings")]
class PlayFabDataBaseSettings : ScriptableObject
{
    public string TitleID;
}
