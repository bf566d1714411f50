/*
 * Publishes the most recently awakened instance through a static property for global access.
 */
using TMPro;
using UnityEngine;
public class EffectVisualManager : MonoBehaviour
{
    public static EffectVisualManager Instance { get; private set; }

    public void SpawnAttackPowerPopup()
    {
    }

    private void Awake()
    {
        Instance = this;
    }
}
