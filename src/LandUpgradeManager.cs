/*
 * Drives the upgrades of one land. Four upgrader objects hold the levels for capacity, soldier
 * speed, gold speed and castle. Each purchase charges the land's side in Treasury, copies the new
 * value onto the LandObject, and raises the castle by the sum of the other three levels. Show
 * binds the shared upgrades panel to this land and sets shouldCheckForTreasuryUpdates, which gates
 * every later write to the panel; Hide clears it. Prices and gains come from GameInfo arrays
 * indexed by an upgrader's current level. Start must run before any Show or purchase, since it
 * creates the upgraders and finds the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class LandUpgradeManager : MonoBehaviour
{
    /// <summary>
    /// First child of the land's UpgradePanelParent, assigned in Start; rows 0, 1 and 2 under it
    /// hold the capacity, soldier speed and gold speed controls.
    /// </summary>
    [HideInInspector] public GameObject landUpgradesPanel;
    /// <summary>
    /// Taken from GameLogic on the main camera; switched on while the panel shows and off again in
    /// Hide.
    /// </summary>
    GameObject landUpgradesDisablerbutton;

    [HideInInspector] public CapacityUpgrader capacityUpgrader;
    [HideInInspector] public CastleUpgrader castleUpgrader;
    [HideInInspector] public SoldierSpeedUpgrader soldierSpeedUpgrader;
    [HideInInspector] public GoldSpeedUpgrader goldSpeedUpgrader;

    //Anotherwise update ui every frame, or on treasury value change.
    [HideInInspector] public bool shouldCheckForTreasuryUpdates;

    LandObject landObject;
    int upgradeCount;

    void Start()
    {
        // Show and Hide test this and landUpgradesPanel for null, so they do nothing until Start
        // has run.
        landUpgradesDisablerbutton = Camera.main.GetComponent<GameLogic>().upgradesDisablerButton;
        landObject = GetComponent<LandObject>();

        landUpgradesPanel = landObject.UpgradePanelParent.GetChild(0).gameObject;

        // Capacity, gold speed and soldier speed take their level count from the length of their
        // price arrays and their start value from what the LandObject already holds.
        capacityUpgrader = new CapacityUpgrader(GameInfo.startLvl, GameInfo.capacityPrices.Length, landObject.capacity);
        // The castle upgrader gets one less than the child count of this land's first grandchild,
        // e.g. 3 when there are 4 children.
        castleUpgrader = new CastleUpgrader(GameInfo.startLvl, transform.GetChild(0).GetChild(0).childCount - 1);
        goldSpeedUpgrader = new GoldSpeedUpgrader(GameInfo.startLvl, GameInfo.goldPrices.Length, landObject.goldGainRatePerSecond);
        soldierSpeedUpgrader = new SoldierSpeedUpgrader(GameInfo.startLvl, GameInfo.soldierSpeedPrices.Length, landObject.soldierFillRatePerSecond);
    }

    public void Show()
    {
        if (landUpgradesDisablerbutton != null && landUpgradesPanel != null)
        {
            // Opening the panel closes an open tutorial hint while the tutorial is still running.
            var tutorialPanel = GameObject.Find("TutorialPanel");
            if (tutorialPanel && tutorialPanel.GetComponent<TutorialPanelController>().hintIsActive
                && GameInfo.tutorialInProgress != TutorialInProgress.completed)
            {
                tutorialPanel.GetComponent<TutorialPanelController>().DismissCurrnetHint();
            }
            // Set before any panel write so that UpdateUI and CheckForTreasuryUpdates keep the
            // panel current for this land while it is open.
            shouldCheckForTreasuryUpdates = true;

            // The panel is shared between lands, so old listeners are removed first; without this,
            // listeners from earlier Show calls would stack and one click would buy on several
            // lands.
            landUpgradesPanel.transform.GetChild(0).GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
            landUpgradesPanel.transform.GetChild(1).GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
            landUpgradesPanel.transform.GetChild(2).GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();

            // Each row's button is bound to this manager's purchase method for that row.
            landUpgradesPanel.transform.GetChild(0).GetChild(0).GetComponent<Button>().onClick.AddListener(() => UpgradeCapacity());
            landUpgradesPanel.transform.GetChild(1).GetChild(0).GetComponent<Button>().onClick.AddListener(() => UpgradeSoldierSpeed());
            landUpgradesPanel.transform.GetChild(2).GetChild(0).GetComponent<Button>().onClick.AddListener(() => UpgradeGoldSpeed());

            // Children 4 and 5 of each row both take the same localized label.
            landUpgradesPanel.transform.GetChild(0).GetChild(0).GetChild(4).GetComponent<Text>().text = GameInfo.Strings.Labels["Capacity"];
            landUpgradesPanel.transform.GetChild(0).GetChild(0).GetChild(5).GetComponent<Text>().text = GameInfo.Strings.Labels["Capacity"];

            landUpgradesPanel.transform.GetChild(1).GetChild(0).GetChild(4).GetComponent<Text>().text = GameInfo.Strings.Labels["SoldierRate"];
            landUpgradesPanel.transform.GetChild(1).GetChild(0).GetChild(5).GetComponent<Text>().text = GameInfo.Strings.Labels["SoldierRate"];

            landUpgradesPanel.transform.GetChild(2).GetChild(0).GetChild(4).GetComponent<Text>().text = GameInfo.Strings.Labels["GoldRate"];
            landUpgradesPanel.transform.GetChild(2).GetChild(0).GetChild(5).GetComponent<Text>().text = GameInfo.Strings.Labels["GoldRate"];

            landUpgradesDisablerbutton.SetActive(true);
            landUpgradesPanel.GetComponent<Animator>().Play("SidebarIn");

            // Children 0 and 1 of each row both show the upgrader's current value.
            landUpgradesPanel.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = capacityUpgrader.getCurrentValue().ToString();
            landUpgradesPanel.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Text>().text = soldierSpeedUpgrader.getCurrentValue().ToString();
            landUpgradesPanel.transform.GetChild(2).GetChild(0).GetChild(0).GetComponent<Text>().text = goldSpeedUpgrader.getCurrentValue().ToString();

            landUpgradesPanel.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>().text = capacityUpgrader.getCurrentValue().ToString();
            landUpgradesPanel.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Text>().text = soldierSpeedUpgrader.getCurrentValue().ToString();
            landUpgradesPanel.transform.GetChild(2).GetChild(0).GetChild(1).GetComponent<Text>().text = goldSpeedUpgrader.getCurrentValue().ToString();

            // Children 2 and 3 show the next price; the level is clamped to the array's last
            // index, so a row at level 5 with 5 prices shows the last price instead of indexing
            // past the end.
            landUpgradesPanel.transform.GetChild(0).GetChild(0).GetChild(2).GetComponent<Text>().text 
                = GameInfo.capacityPrices[Mathf.Clamp(capacityUpgrader.getLvl(), 0, GameInfo.capacityPrices.Length-1)].ToString();
            landUpgradesPanel.transform.GetChild(1).GetChild(0).GetChild(2).GetComponent<Text>().text 
                = GameInfo.soldierSpeedPrices[Mathf.Clamp(soldierSpeedUpgrader.getLvl(), 0, GameInfo.soldierSpeedPrices.Length - 1)].ToString();
            landUpgradesPanel.transform.GetChild(2).GetChild(0).GetChild(2).GetComponent<Text>().text 
                = GameInfo.goldPrices[Mathf.Clamp(goldSpeedUpgrader.getLvl(), 0, GameInfo.goldPrices.Length - 1)].ToString();

            landUpgradesPanel.transform.GetChild(0).GetChild(0).GetChild(3).GetComponent<Text>().text
                = GameInfo.capacityPrices[Mathf.Clamp(capacityUpgrader.getLvl(), 0, GameInfo.capacityPrices.Length - 1)].ToString();
            landUpgradesPanel.transform.GetChild(1).GetChild(0).GetChild(3).GetComponent<Text>().text
                = GameInfo.soldierSpeedPrices[Mathf.Clamp(soldierSpeedUpgrader.getLvl(), 0, GameInfo.soldierSpeedPrices.Length - 1)].ToString();
            landUpgradesPanel.transform.GetChild(2).GetChild(0).GetChild(3).GetComponent<Text>().text 
                = GameInfo.goldPrices[Mathf.Clamp(goldSpeedUpgrader.getLvl(), 0, GameInfo.goldPrices.Length - 1)].ToString();

            // A row's button is disabled when the land's side can't pay the clamped price or its
            // upgrader reports no further level.
            if (!Treasury.hasEnoughGold(landObject.landState.ToString(),
                            GameInfo.capacityPrices[Mathf.Clamp(capacityUpgrader.getLvl(), 0, GameInfo.capacityPrices.Length-1)])
                            || !capacityUpgrader.isUpgradable())
            {
                landUpgradesPanel.transform.GetChild(0).GetChild(0).GetComponent<Button>().interactable = false;
            }
            if (!Treasury.hasEnoughGold(landObject.landState.ToString(),
                            GameInfo.soldierSpeedPrices[Mathf.Clamp(soldierSpeedUpgrader.getLvl(), 0, GameInfo.soldierSpeedPrices.Length - 1)])
                            || !soldierSpeedUpgrader.isUpgradable())
            {
                landUpgradesPanel.transform.GetChild(1).GetChild(0).GetComponent<Button>().interactable = false;
            }
            if (!Treasury.hasEnoughGold(landObject.landState.ToString(),
                            GameInfo.goldPrices[Mathf.Clamp(goldSpeedUpgrader.getLvl(), 0, GameInfo.goldPrices.Length - 1)])
                            || !goldSpeedUpgrader.isUpgradable())
            {
                landUpgradesPanel.transform.GetChild(2).GetChild(0).GetComponent<Button>().interactable = false;
            }
            // Sets every button to enabled or disabled, so the final button states come from this
            // call.
            CheckForTreasuryUpdates();
        }
    }

    public void Hide()
    {
        if (landUpgradesDisablerbutton != null && landUpgradesPanel != null)
        {
            // Cleared first so later purchases on this land no longer write to the panel.
            shouldCheckForTreasuryUpdates = false;
            landUpgradesDisablerbutton.SetActive(false);
            landUpgradesPanel.GetComponent<Animator>().Play("SidebarOut");
        }
    }

    public bool CanUpgradeGoldSpeed()
    {
        // Treasury is keyed by the land state's enum name, so each land state pays from its own
        // balance.
        string landState = landObject.landState.ToString();
        // Upgradability is checked before the level is used as a price index.
        if (!goldSpeedUpgrader.isUpgradable())
        {
            return false;
        }
        int goldPriceIndex = goldSpeedUpgrader.getLvl(); //This is used from price array, as index. I stored prices lvl+1 that an upgrader is currently at.

        int treasuryBalance = Treasury.getGold(landState);
        // An equal balance passes: with 100 gold and a price of 100 the difference is 0 and the
        // upgrade is allowed.
        if (treasuryBalance - GameInfo.goldPrices[goldPriceIndex] < 0)
        {
            return false;
        }

        return true;
    }

    public void UpgradeGoldSpeed()
    {
        string landState = landObject.landState.ToString();
        // Read before upgrade runs, so the charge and the goldSpeedGain entry both use the
        // pre-purchase level even if upgrade changes getLvl.
        int goldPriceIndex = goldSpeedUpgrader.getLvl();
        if (CanUpgradeGoldSpeed())
        {
            // Charge first, then raise the upgrader by the gain listed for the same level.
            Treasury.decreaseGold(landState, GameInfo.goldPrices[goldPriceIndex]);
            goldSpeedUpgrader.upgrade(GameInfo.goldSpeedGain[goldPriceIndex]);

            // Only the player's purchases play the upgrade sound and set GameInfo.hasUpgraded;
            // both sides log an analytics event.
            if (landObject.landState == LandState.player)
            {
                Analytics.LogEvent("PlayerUpgrade", "GoldUpgrade", string.Empty);
                SoundManager.GetInstance().PlayPlayerUpgradeSound(landObject.GetComponent<AudioSource>());
                GameInfo.hasUpgraded = true;
            }
            else
            {
                Analytics.LogEvent("EnemyUpgrade", "GoldUpgrade", string.Empty);
            }

            // While a tutorial hint is active, records the gold upgrade for the tutorial and
            // closes the hint.
            GameObject tutorialPanel = GameObject.Find("TutorialPanel");
            if (tutorialPanel && tutorialPanel.GetComponent<TutorialPanelController>().hintIsActive
                && GameInfo.tutorialInProgress != TutorialInProgress.completed)
            {
                tutorialPanel.GetComponent<TutorialPanelController>().hasUpgradedGold = true;
                tutorialPanel.GetComponent<TutorialPanelController>().DismissCurrnetHint();
            }

            // Copies the upgraded value onto the land before UpdateUI refreshes its properties.
            landObject.goldGainRatePerSecond = goldSpeedUpgrader.getCurrentValue();

            // Raises the castle, refreshes the land and, only when this land's panel is shown, the
            // panel.
            UpdateUI();
        }
    }

    /// <summary>
    /// Same rule as CanUpgradeGoldSpeed, using the soldier speed upgrader and its price array.
    /// </summary>
    public bool CanUpgradeSoldierSpeed()
    {
        string landState = landObject.landState.ToString();
        if (!soldierSpeedUpgrader.isUpgradable())
        {
            return false;
        }
        int soldierSpeedPriceIndex = soldierSpeedUpgrader.getLvl();

        int treasuryBalance = Treasury.getGold(landState);
        if (treasuryBalance - GameInfo.soldierSpeedPrices[soldierSpeedPriceIndex] < 0)
        {
            return false;
        }

        return true;
    }

    public void UpgradeSoldierSpeed()
    {
        string landState = landObject.landState.ToString();
        // Captured before the upgrade, for the same reason as in UpgradeGoldSpeed.
        int soldierSpeedPriceIndex = soldierSpeedUpgrader.getLvl();
        if (CanUpgradeSoldierSpeed())
        {
            Treasury.decreaseGold(landState, GameInfo.soldierSpeedPrices[soldierSpeedPriceIndex]);
            soldierSpeedUpgrader.upgrade(GameInfo.soldierSpeedGain[soldierSpeedPriceIndex]);

            if (landObject.landState == LandState.player)
            {
                Analytics.LogEvent("PlayerUpgrade", "SoldierUpgrade", string.Empty);
                SoundManager.GetInstance().PlayPlayerUpgradeSound(landObject.GetComponent<AudioSource>());
                GameInfo.hasUpgraded = true;
            }
            else
            {
                Analytics.LogEvent("EnemyUpgrade", "SoldierUpgrade", string.Empty);
            }

            GameObject tutorialPanel = GameObject.Find("TutorialPanel");
            if (tutorialPanel && tutorialPanel.GetComponent<TutorialPanelController>().hintIsActive
                && GameInfo.tutorialInProgress != TutorialInProgress.completed)
            {
                // Marks the soldier step for the tutorial before closing the hint.
                tutorialPanel.GetComponent<TutorialPanelController>().hasUpgradedSoldier = true;
                tutorialPanel.GetComponent<TutorialPanelController>().DismissCurrnetHint();
            }

            landObject.soldierFillRatePerSecond = soldierSpeedUpgrader.getCurrentValue();

            UpdateUI();
        }
    }

    /// <summary>
    /// Same rule again, for capacity.
    /// </summary>
    public bool CanUpgradeCapacity()
    {
        string landState = landObject.landState.ToString();
        if (!capacityUpgrader.isUpgradable())
        {
            return false;
        }
        int capacityPriceIndex = capacityUpgrader.getLvl();

        int treasuryBalance = Treasury.getGold(landState);
        if (treasuryBalance - GameInfo.capacityPrices[capacityPriceIndex] < 0)
        {
            return false;
        }

        return true;
    }

    public void UpgradeCapacity()
    {
        string landState = landObject.landState.ToString();
        int capacityPriceIndex = capacityUpgrader.getLvl();
        if (CanUpgradeCapacity())
        {
            Treasury.decreaseGold(landState, GameInfo.capacityPrices[capacityPriceIndex]);
            // Unlike the two speed upgrades, this purchase sets no tutorial step.
            capacityUpgrader.upgrade(GameInfo.capacityGain[capacityPriceIndex]);

            if (landObject.landState == LandState.player)
            {
                Analytics.LogEvent("PlayerUpgrade", "CapacityUpgrade", string.Empty);
                SoundManager.GetInstance().PlayPlayerUpgradeSound(landObject.GetComponent<AudioSource>());
                GameInfo.hasUpgraded = true;
            }
            else
            {
                Analytics.LogEvent("EnemyUpgrade", "CapacityUpgrade", string.Empty);
            }

            // The land holds capacity as an int, so the int cast truncates the upgrader's value,
            // e.g. 12.7 becomes 12.
            landObject.capacity = (int)capacityUpgrader.getCurrentValue();

            UpdateUI();
        }
    }

    /// <summary>
    /// The castle has no price; only its own upgrader's limit decides.
    /// </summary>
    public bool CanUpgradeCastle()
    {
        if (!castleUpgrader.isUpgradable())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Passes the count straight to CastleUpgrader.upgrade, but only while that upgrader still
    /// allows a level.
    /// </summary>
    public void UpgradeCastle(int otherUpgradesCount)
    {
        if (CanUpgradeCastle())
        {
            castleUpgrader.upgrade(otherUpgradesCount);
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// Runs after every purchase. The castle and the land's properties always follow; the shared
    /// panel is only written while it shows this land, so enemy purchases leave it alone.
    /// </summary>
    void UpdateUI()
    {
        // The castle follows total progress: at capacity level 2, soldier level 1 and gold level 3
        // it is passed 6.
        UpgradeCastle(capacityUpgrader.getLvl() + soldierSpeedUpgrader.getLvl() + goldSpeedUpgrader.getLvl());

        // Land properties update after every purchase, whether or not the panel is shown.
        landObject.UpdateProperties();

        if (!shouldCheckForTreasuryUpdates)
        {
            return;
        }

        // Same layout as in Show: the value goes in children 0 and 1, the clamped price in 2 and
        // 3.
        landUpgradesPanel.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = capacityUpgrader.getCurrentValue().ToString();
        landUpgradesPanel.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Text>().text = soldierSpeedUpgrader.getCurrentValue().ToString();
        landUpgradesPanel.transform.GetChild(2).GetChild(0).GetChild(0).GetComponent<Text>().text = goldSpeedUpgrader.getCurrentValue().ToString();

        landUpgradesPanel.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>().text = capacityUpgrader.getCurrentValue().ToString();
        landUpgradesPanel.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Text>().text = soldierSpeedUpgrader.getCurrentValue().ToString();
        landUpgradesPanel.transform.GetChild(2).GetChild(0).GetChild(1).GetComponent<Text>().text = goldSpeedUpgrader.getCurrentValue().ToString();

        landUpgradesPanel.transform.GetChild(0).GetChild(0).GetChild(2).GetComponent<Text>().text
            = GameInfo.capacityPrices[Mathf.Clamp(capacityUpgrader.getLvl(), 0, GameInfo.capacityPrices.Length - 1)].ToString();
        landUpgradesPanel.transform.GetChild(1).GetChild(0).GetChild(2).GetComponent<Text>().text
            = GameInfo.soldierSpeedPrices[Mathf.Clamp(soldierSpeedUpgrader.getLvl(), 0, GameInfo.soldierSpeedPrices.Length - 1)].ToString();
        landUpgradesPanel.transform.GetChild(2).GetChild(0).GetChild(2).GetComponent<Text>().text
            = GameInfo.goldPrices[Mathf.Clamp(goldSpeedUpgrader.getLvl(), 0, GameInfo.goldPrices.Length - 1)].ToString();

        landUpgradesPanel.transform.GetChild(0).GetChild(0).GetChild(3).GetComponent<Text>().text
            = GameInfo.capacityPrices[Mathf.Clamp(capacityUpgrader.getLvl(), 0, GameInfo.capacityPrices.Length - 1)].ToString();
        landUpgradesPanel.transform.GetChild(1).GetChild(0).GetChild(3).GetComponent<Text>().text
            = GameInfo.soldierSpeedPrices[Mathf.Clamp(soldierSpeedUpgrader.getLvl(), 0, GameInfo.soldierSpeedPrices.Length - 1)].ToString();
        landUpgradesPanel.transform.GetChild(2).GetChild(0).GetChild(3).GetComponent<Text>().text
            = GameInfo.goldPrices[Mathf.Clamp(goldSpeedUpgrader.getLvl(), 0, GameInfo.goldPrices.Length - 1)].ToString();

        // Prices just changed, so the button states are evaluated again.
        CheckForTreasuryUpdates();
    }

    /// <summary>
    /// Sets every button both ways, so a row disabled for lack of gold becomes clickable again once
    /// the balance covers its price; does nothing while the panel isn't shown for this land.
    /// </summary>
    public void CheckForTreasuryUpdates()
    {
        if (!shouldCheckForTreasuryUpdates)
        {
            return;
        }

        if (!Treasury.hasEnoughGold(landObject.landState.ToString(),
                            GameInfo.capacityPrices[Mathf.Clamp(capacityUpgrader.getLvl(), 0, GameInfo.capacityPrices.Length - 1)])
                            || !capacityUpgrader.isUpgradable())
        {
            landUpgradesPanel.transform.GetChild(0).GetChild(0).GetComponent<Button>().interactable = false;
        }
        else
        {
            landUpgradesPanel.transform.GetChild(0).GetChild(0).GetComponent<Button>().interactable = true;
        }

        if (!Treasury.hasEnoughGold(landObject.landState.ToString(),
                        GameInfo.soldierSpeedPrices[Mathf.Clamp(soldierSpeedUpgrader.getLvl(), 0, GameInfo.soldierSpeedPrices.Length - 1)])
                        || !soldierSpeedUpgrader.isUpgradable())
        {
            landUpgradesPanel.transform.GetChild(1).GetChild(0).GetComponent<Button>().interactable = false;
        }
        else
        {
            landUpgradesPanel.transform.GetChild(1).GetChild(0).GetComponent<Button>().interactable = true;
        }

        if (!Treasury.hasEnoughGold(landObject.landState.ToString(),
                        GameInfo.goldPrices[Mathf.Clamp(goldSpeedUpgrader.getLvl(), 0, GameInfo.goldPrices.Length - 1)])
                        || !goldSpeedUpgrader.isUpgradable())
        {
            landUpgradesPanel.transform.GetChild(2).GetChild(0).GetComponent<Button>().interactable = false;
        }
        else
        {
            landUpgradesPanel.transform.GetChild(2).GetChild(0).GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// Starts again from GameInfo's initial values rather than the land's current ones, as Start
    /// does; the new values aren't copied onto landObject or the panel here.
    /// </summary>
    public void ResetUpgrades()
    {
        capacityUpgrader = new CapacityUpgrader(GameInfo.startLvl, GameInfo.capacityPrices.Length, GameInfo.initialCapacity);
        castleUpgrader = new CastleUpgrader(GameInfo.startLvl, transform.GetChild(0).GetChild(0).childCount - 1);
        goldSpeedUpgrader = new GoldSpeedUpgrader(GameInfo.startLvl, GameInfo.goldPrices.Length, GameInfo.initialGoldSpeed);
        soldierSpeedUpgrader = new SoldierSpeedUpgrader(GameInfo.startLvl, GameInfo.soldierSpeedPrices.Length, GameInfo.initialSoldierSpeed);
    }
}
