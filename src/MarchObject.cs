/*
 * Holds the data of one march against a defending land and creates its on-screen soldier counter.
 */
using UnityEngine;
using UnityEngine.UI;

public class MarchObject : Object
{
    public GameObject marchPanel;
    public Vector3 marchDestination;

    public LandObject deffenderLand { get; set; }
    public int marchingSoldierCount { get; set; }

    public LandState attackerState { get; set; }

    public Material attackerMaterial { get; set; }

    public float attackerDefaultSaturation { get; set; }

    public void InitMarchPanel(GameObject marchPanelPrefab, RectTransform marchPanelParent, Vector3 startPos)
    {
        marchPanel = Instantiate(marchPanelPrefab, startPos, Quaternion.identity) as GameObject;
        // Keeps its world position under the parent; resetting the local scale then makes it take
        // the parent's scale.
        marchPanel.transform.SetParent(marchPanelParent, true);
        marchPanel.transform.localScale = new Vector3(1f, 1f, 1f);
        // Both text children show the count, so marchingSoldierCount must be set before this call.
        marchPanel.transform.GetChild(1).GetComponent<Text>().text = marchingSoldierCount.ToString();
        marchPanel.transform.GetChild(0).GetComponent<Text>().text = marchingSoldierCount.ToString();
    }
}
