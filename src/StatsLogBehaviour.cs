/*
 * Every frame it shows the bar's fraction scaled by the upgrade maximum, cut to five characters,
 * with that maximum on the next line.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsLogBehaviour : MonoBehaviour {
    public Text text;
    public CircleBarBehaviour bar;
    public UpgradeWindowPanel upgrade;
    void Update()
    {
        var t = (bar.Value * upgrade.GetMaxValue()).ToString();
        if (t.Length > 5)
        {
            t = t.Substring(0, 5);
        }
        text.text = t + "\n" + upgrade.GetMaxValue();
    }
}
