/*
 * Holds one land's state (owner, soldier counts, rates and UI references) and keeps its floating
 * info panel in sync. Start resolves the upgrade manager, spawns the info panel at the castle's
 * position and caches its children. Other code then changes soldierCount and calls
 * UpdateProperties, which rewrites both texts, plays the count animation and shows the castle for
 * the current level on player lands only. It also colors the count red when it exceeds capacity.
 */
using UnityEngine;
using UnityEngine.UI;

public class LandObject : MonoBehaviour
{
    public int capacity;
    /// <summary>
    /// Can exceed capacity; LandController then drains it back toward capacity.
    /// </summary>
    public int soldierCount;
  
    [HideInInspector]
    public int marchingSoldierCount;
    [HideInInspector]
    public int marchingSoldiersAccumulator;

    /// <summary>
    /// Both rates are overwritten from GameInfo in Start, so inspector values do not persist.
    /// </summary>
    public float soldierFillRatePerSecond;
    public float goldGainRatePerSecond;

    /// <summary>
    /// Index into AiController.isAttacking.
    /// </summary>
    public int countryIndex;

    [HideInInspector]
    public LandUpgradeManager upgradeManager;

    [HideInInspector]
    public GameObject land;
    [HideInInspector]
    public GameObject infoPanel;
    [HideInInspector]
    public GameObject infoText;
    [HideInInspector]
    public GameObject infoTextShadow;
    [HideInInspector]
    public GameObject infoProgress;
    [HideInInspector]
    public GameObject castle;
    public RectTransform InfoPanelParent;
    public GameObject InfoPanelPrefab;
    public RectTransform MarchPanelParent;
    public GameObject MarchPanelPrefab;
    public RectTransform UpgradePanelParent;
    public LandState landState;
    [HideInInspector]
    public bool isTargetLand;

    [HideInInspector]
    public float saturationMultiplier;
    [HideInInspector]
    public float defaultSaturationShift;

    private void Start()
    {
        upgradeManager = GetComponent<LandUpgradeManager>();
        soldierFillRatePerSecond = GameInfo.initialSoldierSpeed;
        goldGainRatePerSecond = GameInfo.initialGoldSpeed;

        // The panel spawns at the castle's position, is reparented keeping its world position, and
        // has its scale reset to 1.
        infoPanel = Instantiate(InfoPanelPrefab, transform.GetChild(0).GetChild(0).transform.position, Quaternion.identity) as GameObject;
        infoPanel.transform.SetParent(InfoPanelParent, true);
        infoPanel.transform.localScale = new Vector3(1, 1, 1);

        // The prefab's child order is shadow at 0, text at 1 and progress bar at 2.
        infoText = infoPanel.transform.GetChild(1).gameObject;
        infoTextShadow = infoPanel.transform.GetChild(0).gameObject;
        infoProgress = infoPanel.transform.GetChild(2).gameObject;

        infoText.GetComponent<Text>().text = soldierCount.ToString();
        infoTextShadow.GetComponent<Text>().text = soldierCount.ToString();

        land = transform.GetChild(0).gameObject;
        castle = transform.GetChild(0).GetChild(0).gameObject;
        defaultSaturationShift = transform.GetChild(0).GetComponent<SpriteRenderer>().material.GetFloat("_SaturationShift");
        saturationMultiplier = 1.5f;

        // Lands not owned by the player hide their progress bar and castles.
        if (landState != LandState.player)
        {
            infoProgress.SetActive(false);
            DeactivateCastles();
        }
    }

    public void ResetPropertiesToDefaults()
    {
        // Delegates to the upgrade manager.
        upgradeManager.ResetUpgrades();
    }

    public void UpdateProperties()
    {
        infoText.GetComponent<Text>().text = soldierCount.ToString();
        infoTextShadow.GetComponent<Text>().text = soldierCount.ToString();

        infoText.GetComponent<Animator>().Play("SoldierCountAnim");
        infoTextShadow.GetComponent<Animator>().Play("SoldierCountAnim");

        if (landState != LandState.player)
        {
            infoProgress.SetActive(false);
            DeactivateCastles();
        }
        else
        {
            infoProgress.SetActive(true);
            // The castle upgrader's level is used as the index of the castle child to show.
            ActivateCastle(upgradeManager.castleUpgrader.getLvl());
        }

        // Red only when above capacity; a count equal to capacity stays white.
        if (soldierCount > upgradeManager.capacityUpgrader.getCurrentValue())
        {
            infoText.GetComponent<Text>().color = Color.red;
        }
        else
        {
            infoText.GetComponent<Text>().color = Color.white;
        }
    }

    public void ActivateCastle(int level)
    {
        // Exactly one castle child is active; a level outside the child range leaves all of them
        // off.
        for (int i = 0; i < castle.transform.childCount; i++)
        {
            if (i == level)
            {
                castle.transform.GetChild(level).gameObject.SetActive(true);
            }
            else
            {
                castle.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    public void DeactivateCastles()
    {
        for (int i = 0; i < castle.transform.childCount; i++)
        {
            castle.transform.GetChild(i).gameObject.SetActive(false);
        }
    }
}
