/*
 * Runs the final level: it plays the gold sound once, when the player first comes within 0.8 units
 * of the gold wave generator. Other code can switch the subscribe button to its golden bonus form
 * and later ask whether that happened.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditController : LevelController {

    public GameObject subscribeButton;
    public GameObject goldenSubscribeButton;
    public GameObject GetBonus;
    public WaveGenerator goldGenerator;
    public Color bonusColor;

    private PlayerController player;
    private bool bonusDisplayed;
    private bool hasPlayedPlayerLandingSound;

    /// <summary>
    /// Called from the base Awake; base.Init has to run first so the inherited spawn direction is
    /// computed.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        player = GameManager.PlayerInstance;
        GetBonus.SetActive(false);
        goldenSubscribeButton.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // The flag limits the sound to once per scene, even if the player stays near the generator
        // or comes back to it.
        if (hasPlayedPlayerLandingSound == false && 
            Vector2.Distance(player.transform.position, goldGenerator.transform.position) <= 0.8f)
        {
            SoundManager.Instance.PlayPlayerReachesGold();
            hasPlayedPlayerLandingSound = true;
        }
    }

    public void EnableBonus()
    {
        bonusDisplayed = true;
        subscribeButton.SetActive(false);
        goldenSubscribeButton.SetActive(true);
        GetBonus.SetActive(true);
    }

    public bool HasBonus()
    {
        return bonusDisplayed;
    }
}
