using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Holds each side's health and shows it; combat changes it by the (negative) damage.
/// </summary>
public class HealthManager : MonoBehaviour
{
    public static HealthManager Instance { get; private set; }

    public Health playerHealth = new Health();
    public Health opponentHealth = new Health();

    [SerializeField] private TextMeshProUGUI playerHealthText;
    [SerializeField] private TextMeshProUGUI opponentHealthText;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        ShowHealth();
    }

    public void SetPlayersHealth(int change)
    {
        playerHealth.health += change;
        ShowHealth();
    }

    public void SetOpponentHealth(int change)
    {
        opponentHealth.health += change;
        ShowHealth();
    }

    private void ShowHealth()
    {
        playerHealthText.text = playerHealth.health.ToString();
        opponentHealthText.text = opponentHealth.health.ToString();
    }

    [Serializable]
    public class Health
    {
        public int health = 20;
        // A side that may not play spells, or that is protected from combat damage.
        public bool canPlaySpell = true;
        public bool isProtected;
    }
}
