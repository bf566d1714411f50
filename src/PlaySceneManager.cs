using System;
using UnityEngine;

/// <summary>
/// Play scene references shared by the cards, and the attack power popups.
/// </summary>
public class PlaySceneManager : MonoBehaviour
{
    public static PlaySceneManager Instance { get; private set; }

    public ChainManager chainManager;
    [SerializeField] private AttackPowerPopup attackPowerPopup;
    [SerializeField] private RectTransform popupParent;

    private void Awake()
    {
        Instance = this;
    }

    public void SpawnAttackPowerPopup(SpawnAttackPowerPopup data)
    {
        Instantiate(attackPowerPopup, popupParent).Spawn(data);
    }
}

/// <summary>
/// What an attack power popup shows: whose it is, its text and its anchored position as a
/// VectorStringSerializer string.
/// </summary>
[Serializable]
public class SpawnAttackPowerPopup
{
    public bool isPlayer;
    public string text;
    public string position;
}
