/*
 * Asset-backed settings that GameManager writes and PlayerController reads every frame through the
 * manager.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PlayerSettings", menuName = "ScriptableObjects/PlayerSettingsSO", order = 1)]
public class PlayerSettings : ScriptableObject
{
    public float loudnessSens, threshold;
    public bool usingMic;
}
