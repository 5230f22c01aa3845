/*
 * Runs one land's economy, hover highlight and marches. A repeating 0.1 s tick grows fractional
 * soldier and gold accumulators from the land's upgrade values, turning whole units into soldiers
 * or into gold for the owner's treasury, and it drains soldiers above capacity. CheckForAction
 * checks the relation to a target, moves soldiers out via ResetMarchPanel, then starts a coroutine
 * that slides a march panel to the target, whose OnMarchFinished either attacks or reinforces.
 * Every count change goes through the sibling LandObject fetched in Start, and its
 * UpdateProperties refreshes the display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LandController : MonoBehaviour
{

    /// <summary>
    /// Sibling component fetched in Start; every other method reads and writes soldier counts and
    /// UI references through it, so they rely on Start having run.
    /// </summary>
    private LandObject landObject;

    /// <summary>
    /// Fractional soldier growth, in soldiers; it also drives the progress bar's fill. While the
    /// land is over capacity it counts ticks instead.
    /// </summary>
    private float soldierAccumulator;
    /// <summary>
    /// Fractional gold owed to the owner's treasury, paid out in whole units.
    /// </summary>
    private float goldAccumulator;
    private int timer;

    private EventSystem currentEventSystem;

    // Start is called before the first frame update
    void Start()
    {
        landObject = GetComponent<LandObject>();
        // With zero delay and a 0.1 s period, PropertyAccumulator runs ten times per second; it is
        // found by name, so the string must match the method.
        InvokeRepeating("PropertyAccumulator", 0, .1f);

        currentEventSystem = EventSystem.current;
    }

    private void FixedUpdate()
    {
        // Hover highlighting is skipped while a UI element is selected or this land is a target,
        // so those visuals are not overwritten.
        if (currentEventSystem.currentSelectedGameObject == null && landObject.isTargetLand == false)
        {
            CheckForMouseOver();
        }

        // The bar mirrors soldierAccumulator on every physics step.
        DisplaySoldierSpawnProgress();
    }

    // Update is called once per frame
    void Update()
    {
        // Child 1 of infoProgress is the fill image; once it is full, it wraps back to 0.
        if (landObject.infoProgress && landObject.infoProgress.transform.GetChild(1).GetComponent<Image>().fillAmount >= 1)
        {
            landObject.infoProgress.transform.GetChild(1).GetComponent<Image>().fillAmount = 0;
        }
    }

    private void DisplaySoldierSpawnProgress()
    {
        if (landObject.infoProgress)
        {
            landObject.infoProgress.transform.GetChild(1).GetComponent<Image>().fillAmount = soldierAccumulator;
        }
    }

    private void PropertyAccumulator()
    {
        // Each tick adds an upgrader's current value divided by this coefficient to an
        // accumulator.
        int coefficient = 10;

        // Neutral lands and paused or finished games accrue nothing, and the treasury check at the
        // end is skipped too.
        if (landObject.landState == LandState.neutral || GameInfo.isGameOver || GameInfo.isPaused)
        {
            return;
        }

        // Below capacity the land grows; at exactly capacity neither branch runs and
        // soldierAccumulator is left unchanged.
        if (landObject.soldierCount < landObject.upgradeManager.capacityUpgrader.getCurrentValue())
        {
            if (soldierAccumulator >= 1)
            {
                // A near-whole value such as 2.0 is spent in full and this tick's growth starts
                // the next; otherwise the fraction is carried below so no growth is lost.
                if (IsInteger(soldierAccumulator) && soldierAccumulator != 0f)
                {
                    landObject.soldierCount += (int)soldierAccumulator;
                    landObject.UpdateProperties();
                    // Restarting at one tick's growth rather than zero keeps this tick's growth
                    // from being lost.
                    soldierAccumulator = landObject.upgradeManager.soldierSpeedUpgrader.getCurrentValue() / coefficient;
                }
                else if (!IsInteger(soldierAccumulator) && soldierAccumulator != 0f)
                {
                    int integeredValue = (int)soldierAccumulator;
                    // For example, 2.3 adds 2 soldiers and carries 0.3 plus this tick's growth.
                    float remainder = soldierAccumulator - integeredValue;

                    if (integeredValue == 0)
                    {
                        soldierAccumulator += landObject.upgradeManager.soldierSpeedUpgrader.getCurrentValue() / coefficient;
                        return;
                    }

                    landObject.soldierCount += integeredValue;
                    landObject.UpdateProperties();
                    soldierAccumulator = 0f;
                    soldierAccumulator += remainder + landObject.upgradeManager.soldierSpeedUpgrader.getCurrentValue() / coefficient;
                }
            }
            else
            {
                soldierAccumulator += landObject.upgradeManager.soldierSpeedUpgrader.getCurrentValue() / coefficient;
            }
        }
        else if (landObject.soldierCount > landObject.upgradeManager.capacityUpgrader.getCurrentValue())
        {
            if (soldierAccumulator >= 1)
            {
                // The whole part is removed only if that does not go below capacity. Otherwise
                // half of it is tried, or nothing is removed, but the accumulator resets either
                // way.
                if (landObject.soldierCount - (int)soldierAccumulator >= landObject.upgradeManager.capacityUpgrader.getCurrentValue()) 
                {
                    landObject.soldierCount -= (int)soldierAccumulator;
                }
                else if (landObject.soldierCount -(int)soldierAccumulator / 2 >= landObject.upgradeManager.capacityUpgrader.getCurrentValue())
                {
                    landObject.soldierCount -= (int)soldierAccumulator / 2;
                }

                landObject.UpdateProperties();
                soldierAccumulator = 0;
            }
            else
            {
                soldierAccumulator++;
            }
        }

       
        // Gold pays out only when strictly above 1, unlike soldiers, which pay at 1 or more.
        if (goldAccumulator > 1)
        {
            if (IsInteger(goldAccumulator) && goldAccumulator != 0f)
            {
                // The treasury is keyed by the owner's LandState enum name.
                string targetTreasury = landObject.landState.ToString();
                Treasury.addGold(targetTreasury, (int)goldAccumulator);
                goldAccumulator = landObject.upgradeManager.goldSpeedUpgrader.getCurrentValue() / coefficient;
            }
            else if (!IsInteger(goldAccumulator) && goldAccumulator != 0f)
            {
                int integeredValue = (int)goldAccumulator;
                float remainder = goldAccumulator - integeredValue;

                if (integeredValue == 0)
                {
                    goldAccumulator += landObject.upgradeManager.goldSpeedUpgrader.getCurrentValue() / coefficient;
                    return;
                }

                string targetTreasury = landObject.landState.ToString();
                Treasury.addGold(targetTreasury, integeredValue);
                goldAccumulator = 0f;
                goldAccumulator += remainder + landObject.upgradeManager.goldSpeedUpgrader.getCurrentValue() / coefficient;
            }
        }
        else
        {
            goldAccumulator += landObject.upgradeManager.goldSpeedUpgrader.getCurrentValue() / coefficient;
        }
        // Runs after any gold payout this tick, but not when a branch above returned early.
        landObject.upgradeManager.CheckForTreasuryUpdates();
    }

    private bool IsInteger(float accumulator)
    {
        // True when the value is approximately its nearest integer: 2.0000001 counts, 2.3 does
        // not.
        return Mathf.Approximately(accumulator, Mathf.RoundToInt(accumulator));
    }

    private void CheckForMouseOver()
    {
        // A zero-direction ray at the cursor's world point returns whichever collider lies under
        // the mouse.
        RaycastHit2D raycastHit2d = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);

        // While movement is restricted, paused or over, the material is left as it was, so any
        // highlight stays.
        if (GameInfo.restrictMovement || GameInfo.isPaused || GameInfo.isGameOver)
            return;

        if (raycastHit2d.collider != null)
        {
            // The hit is matched to this land by GameObject name.
            if (raycastHit2d.collider.name == landObject.name)
            {
                // Brightens child 0's material by adding saturationMultiplier to the baseline
                // saturation.
                landObject.transform.GetChild(0).GetComponent<SpriteRenderer>().material.SetFloat("_SaturationShift", landObject.defaultSaturationShift + landObject.saturationMultiplier);
            }
            else
            {
                landObject.transform.GetChild(0).GetComponent<SpriteRenderer>().material.SetFloat("_SaturationShift", landObject.defaultSaturationShift);
            }
        }
        else
        {
            landObject.transform.GetChild(0).GetComponent<SpriteRenderer>().material.SetFloat("_SaturationShift", landObject.defaultSaturationShift);
        }
    }

    public void LandStateChanged()
    {
    }

    /// <summary>
    /// Entry point for sending soldiers from this land to the target. With isCPU the march size is
    /// soldierNumber; otherwise it comes from the player's percentage in ResetMarchPanel.
    /// </summary>
    public void CheckForAction(GameObject deffenderLand, LandObject deffenderLandObject, bool isCPU, int soldierNumber)
    {
        if(GameInfo.isGameOver)
        {
            // Stops every coroutine on this land, including marches in flight.
            StopAllCoroutines();
            return;
        }

        if (deffenderLand == null)
        {
            return;
        }

        // A target with this land's own name is treated as itself, so no march is sent.
        if (gameObject.name == deffenderLand.name)
        {
            return;
        }

        if (gameObject.GetComponent<LandObject>().soldierCount <= 0)
        {
            return;
        }

        Dictionary<string, int> relateDict;
        // Relations are keyed by land name, so the target's name must be a key. A value of -1
        // blocks the march, 1 allows it, and any other value does nothing.
        GameInfo.GetRelations(gameObject.name, out relateDict);

        if (relateDict[deffenderLand.name] == -1)
        {
            return;
        }

        if (relateDict[deffenderLand.name] == 1)
        {
            // Soldiers are deducted from this land before the march starts.
            ResetMarchPanel(isCPU, soldierNumber);
            object[] marchParams = { deffenderLand, deffenderLandObject };

            if (landObject.marchingSoldierCount > 0)
            {
                // The string form of StartCoroutine takes a single argument, so both target
                // references travel in one array.
                StartCoroutine("MarchOnTarget", marchParams);
            }
        }
        else
        {
            return;
        }
    }

    IEnumerator MarchOnTarget(object[] marchParams)
    {
        float ms = 0;
        
        // The first march dismisses the active tutorial hint while the tutorial is unfinished.
        GameObject tutorialPanel = GameObject.Find("TutorialPanel");

        if(tutorialPanel && tutorialPanel.GetComponent<TutorialPanelController>().hintIsActive && GameInfo.tutorialInProgress != TutorialInProgress.completed)
        {
            tutorialPanel.GetComponent<TutorialPanelController>().DismissCurrnetHint();
        }

        GameObject deffenderLand = (GameObject)marchParams[0];
        LandObject deffenderLandObject = (LandObject)marchParams[1];

        MarchObject marchObject = new MarchObject();
        marchObject.deffenderLand = deffenderLandObject;
        // The march heads for the target's castle child.
        marchObject.marchDestination = deffenderLand.transform.GetChild(0).GetChild(0).transform.position;
        // The count is copied into marchObject, so later changes to
        // landObject.marchingSoldierCount do not affect this march.
        marchObject.marchingSoldierCount = landObject.marchingSoldierCount;
        marchObject.attackerState = landObject.landState;
        // The attacker's material and saturation are carried along so that a captured land can
        // take them on.
        marchObject.attackerMaterial = landObject.transform.GetChild(0).GetComponent<SpriteRenderer>().material;
        marchObject.attackerDefaultSaturation = landObject.defaultSaturationShift;
        GameObject marchPanel = Instantiate(landObject.MarchPanelPrefab, landObject.transform.GetChild(0).GetChild(0).transform.position, Quaternion.identity) as GameObject;
        marchPanel.transform.SetParent(landObject.MarchPanelParent, true);
        marchPanel.transform.localScale = new Vector3(1, 1, 1);
        marchPanel.transform.GetChild(0).GetComponent<Text>().text = marchObject.marchingSoldierCount.ToString();
        marchPanel.transform.GetChild(1).GetComponent<Text>().text = marchObject.marchingSoldierCount.ToString();

        if(marchObject.attackerState == LandState.player)
        {
            SoundManager.GetInstance().PlayMarchStartSound(GetComponent<AudioSource>());
        }

        // The lerp factor ms * deltaTime grows by 0.05 each frame, so the first frame does not
        // move and the panel speeds up. The loop ends within 0.5 units of the castle.
        while (Vector3.Distance(marchPanel.GetComponent<RectTransform>().position, marchObject.marchDestination) > 0.5f)
        {
            marchPanel.GetComponent<RectTransform>().position = Vector3.Lerp(marchPanel.GetComponent<RectTransform>().position, marchObject.marchDestination, ms * Time.deltaTime);
            ms += 0.05f;

            yield return null;
        }

        // The outcome is decided on the target's own controller.
        marchObject.deffenderLand.GetComponent<LandController>().OnMarchFinished(marchObject);

        DestroyImmediate(marchPanel);
        DestroyImmediate(marchObject);

        // Waits one frame before releasing the AI's attacking flag.
        yield return null;

        // Frees this country pair in the AI's attack table, which is indexed by countryIndex.
        AiController.isAttacking[landObject.countryIndex, deffenderLandObject.countryIndex] = false;
    }

    public void OnMarchFinished(MarchObject marchObject)
    {
        if (GameInfo.isGameOver)
        {
            return;
        }

        // A different owner means an attack; the same owner means a reinforcement.
        if (marchObject.attackerState != landObject.landState)
        {
            CommenceAttack(marchObject);
        }
        else
        {
            CommenceSoldierTransfer(marchObject);
        }
    }


    public void CommenceAttack(MarchObject marchObject)
    {
        // 10 defenders against 7 leaves 3. Against 10 the target is captured, and against exactly
        // 10 NeutralizeLand runs.
        if (landObject.soldierCount - marchObject.marchingSoldierCount > 0)
        {
            SoundManager.GetInstance().PlayFightSound(GetComponent<AudioSource>());
            landObject.soldierCount -= marchObject.marchingSoldierCount;
            landObject.UpdateProperties();
        }
        else if (landObject.soldierCount - marchObject.marchingSoldierCount < 0)
        {
            CaptureLand(marchObject);
        }
        else
        {
            NeutralizeLand(marchObject);
        }
    }

    public void CommenceSoldierTransfer(MarchObject marchObject)
    {
        landObject.soldierCount += marchObject.marchingSoldierCount;
        landObject.UpdateProperties();
    }

    public void CaptureLand(MarchObject marchObject)
    {
        if(marchObject.attackerState == LandState.player)
        {
            SoundManager.GetInstance().PlayConquerEnemyLandSound(GetComponent<AudioSource>());
        }else if(marchObject.attackerState != LandState.player && landObject.landState == LandState.player)
        {
            SoundManager.GetInstance().PlayConquerPlayerLandSound(GetComponent<AudioSource>());

        }

        // The target takes the attacker's owner, material, hue and baseline saturation.
        landObject.landState = marchObject.attackerState;
        landObject.transform.GetChild(0).GetComponent<SpriteRenderer>().material = marchObject.attackerMaterial;
        landObject.transform.GetChild(0).GetComponent<SpriteRenderer>().material.SetFloat("_HueShift", marchObject.attackerMaterial.GetFloat("_HueShift"));
        landObject.transform.GetChild(0).GetComponent<SpriteRenderer>().material.SetFloat("_SaturationShift", marchObject.attackerDefaultSaturation);
        landObject.defaultSaturationShift = marchObject.attackerDefaultSaturation;

        // The attacker's survivors garrison the land: 4 defenders against 9 leaves 5.
        landObject.soldierCount = Mathf.Abs(landObject.soldierCount - marchObject.marchingSoldierCount);
        // Accumulators are zeroed so that progress made under the previous owner is not paid out
        // to the new one.
        ResetProperties();
        landObject.UpdateProperties();

        // Child 3 of the info panel plays the capture animation.
        landObject.infoPanel.transform.GetChild(3).GetComponent<Animator>().Play("CaptureAnim");
    }

    public void NeutralizeLand(MarchObject marchObject)
    {
        // Called only when the counts are equal, so the land is left with 0 soldiers and keeps its
        // owner.
        landObject.soldierCount = Mathf.Abs(landObject.soldierCount - marchObject.marchingSoldierCount);
        landObject.UpdateProperties();
    }

    private void ResetMarchPanel(bool isCPU, int soldierNumber)
    {
        if (isCPU)
        {
            landObject.marchingSoldierCount = soldierNumber;

        }
        else
        {
            // Integer arithmetic truncates before rounding: 40 soldiers at 25% sends 10, and 7 at
            // 30% sends 2.
            int startingValue = Mathf.RoundToInt(landObject.soldierCount * landObject.marchingSoldiersAccumulator / 100);

            if (startingValue > 0)
            {
                landObject.marchingSoldierCount = startingValue;
            }
            else
            {
                // When the percentage yields 0, half the garrison is sent, at least 1: 9 sends 4,
                // and 1 sends 1.
                landObject.marchingSoldierCount = Mathf.Clamp(Mathf.RoundToInt(landObject.soldierCount / 2), 1, Mathf.RoundToInt(landObject.soldierCount / 2));
            }

            // The player's percentage is cleared after each march.
            landObject.marchingSoldiersAccumulator = 0;
        }

        landObject.soldierCount -= landObject.marchingSoldierCount;
        landObject.UpdateProperties();
    }

    private void ResetPreMarchPanel()
    {
    }

    private void ResetProperties()
    {
        // Clears both accumulators, which also empties the progress bar.
        soldierAccumulator = 0f;
        goldAccumulator = 0f;
    }
}
