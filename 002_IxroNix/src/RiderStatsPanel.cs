/*
 * Fills a rider summary panel from data. It writes six labelled stat lines, then three base/bonus
 * slider pairs with value text, tweening each bonus slider to base plus bonus. Bonus text is shown
 * only when the bonus is above 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class RiderStatsPanel : EntityStatsPanel<RiderStats>
{ 
    public Slider composureSlider;
    public Slider composureBonusSlider;
    public Slider balanceSlider;
    public Slider balanceBonusSlider;
    public Slider strengthSlider;
    public Slider strengthBonusSlider;

    public Text composureText;
    public Text balanceText;
    public Text strengthText;

    protected override void ParseData()
    {
        stat1.text = "RIDE %: " + data.riddenPercentage.ToString();
        stat2.text = "AVG.TIME: " + data.averageBuckoffTime.ToString();
        stat3.text = "WEIGHT: " + data.weight.ToString();
        stat4.text = "COMPOSURE: " + data.composure.ToString();
        stat5.text = "BALANCE: " + data.balance.ToString();
        stat6.text = "STRENGTH: " + data.strength.ToString();

        // setup slider ranges
        composureSlider.maxValue = 400;
        // All six sliders use a maximum of 400, matching the stable view's slider range.
        composureBonusSlider.maxValue = 400;
        balanceSlider.maxValue = 400;
        balanceBonusSlider.maxValue = 400;
        strengthSlider.maxValue = 400;
        strengthBonusSlider.maxValue = 400;


        // For example, balance 120 with bonus 0 writes "120 " with no plus part, and both balance
        // sliders tween to 120.
        int composure = data.GetDisplayProperty(RiderStats.SimulationProperty.COMPOSURE);
        int balance = data.GetDisplayProperty(RiderStats.SimulationProperty.BALANCE);
        int strength = data.GetDisplayProperty(RiderStats.SimulationProperty.STRENGTH);

        int composureBonus = data.GetDisplayBonus(RiderStats.SimulationProperty.COMPOSURE);
        int balanceBonus = data.GetDisplayBonus(RiderStats.SimulationProperty.BALANCE);
        int strengthBonus = data.GetDisplayBonus(RiderStats.SimulationProperty.STRENGTH);

        // hook up slider reveal stuff
        composureText.text = "<color=#CCCCCC>" + composure.ToString() + "</color> " + (composureBonus > 0 ? "+<color=#FF7D31> " + composureBonus.ToString() + "</color>" : "");
        balanceText.text = "<color=#CCCCCC>" + balance.ToString() + "</color> " + (balanceBonus > 0 ? "+<color=#FF7D31> " + balanceBonus.ToString() + "</color>" : "");
        strengthText.text = "<color=#CCCCCC>" + strength.ToString() + "</color> " + (strengthBonus > 0 ? "+<color=#FF7D31> " + strengthBonus.ToString() + "</color>" : "");

        TweenSlider(composureSlider, composure);
        TweenSlider(composureBonusSlider, composure + composureBonus);

        TweenSlider(balanceSlider, balance);
        TweenSlider(balanceBonusSlider, balance + balanceBonus);

        TweenSlider(strengthSlider, strength);
        TweenSlider(strengthBonusSlider, strength + strengthBonus);
    }
}
