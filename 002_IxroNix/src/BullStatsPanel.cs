/*
 * Fills a bull's stats panel. It writes six text stats from the bull's data fields, then three
 * grey value labels and three animated sliders from GetDisplayProperty values.
 */
using IxroNix;
using UnityEngine;
using UnityEngine.UI;

public class BullStatsPanel : EntityStatsPanel<BullStats>
{
    public Slider aggressivenessSlider;
    public Slider agilitySlider;
    public Slider powerSlider;

    public Text aggressivenessText;
    public Text agilityText;
    public Text powerText;

    protected override void ParseData()
    {
        // Stats 4–6 show the raw simulationProperties fields, while the labels and sliders below
        // use GetDisplayProperty values.
        this.stat1.text  = "RIDE %: " + this.data.riddenPercentage.ToString();
        this.stat2.text = "AVG.TIME: " + this.data.averageBuckoffTime.ToString();
        this.stat3.text = "WEIGHT: " + data.weight;
        this.stat4.text = "AGGRESSIVENESS: " + data.simulationProperties.aggressiveness.ToString();
        this.stat5.text = "AGILITY: " + data.simulationProperties.agility.ToString();
        this.stat6.text = "POWER: " + data.simulationProperties.power.ToString();
        // The shared 400 maximum is set on every call before tweening; the minimum is left as
        // configured.
        this.aggressivenessSlider.maxValue = this.agilitySlider.maxValue = this.powerSlider.maxValue = 400;
        this.aggressivenessText.text = "<color=#CCCCCC>" + data.GetDisplayProperty(BullStats.SimulationProperty.AGGRESSIVENESS) + "</color>";
        this.agilityText.text = "<color=#CCCCCC>" + data.GetDisplayProperty(BullStats.SimulationProperty.AGILITY) + "</color>";
        this.powerText.text = "<color=#CCCCCC>"+ data.GetDisplayProperty(BullStats.SimulationProperty.POWER) + "</color>";
        // Each slider is animated toward the same display value shown in its label above.
        this.TweenSlider(this.aggressivenessSlider, data.GetDisplayProperty(BullStats.SimulationProperty.AGGRESSIVENESS));
        this.TweenSlider(this.agilitySlider, data.GetDisplayProperty(BullStats.SimulationProperty.AGILITY));
        this.TweenSlider(this.powerSlider, data.GetDisplayProperty(BullStats.SimulationProperty.POWER));
    }
}
