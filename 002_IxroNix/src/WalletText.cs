/*
 * Shows the wallet's prize money in the Text on the same object and animates to each new value
 * reported by WalletManager's OnPrizeMoneyChanged event. A rise counts up over one second with
 * bounce easing and then flips the icon horizontally. A drop or an equal value only counts toward
 * the new amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class WalletText : MonoBehaviour
{
    Text textElement;

    /// <summary>
    /// Holds -1 before the first event, so a first value of 0 or more counts up from -1 and flips
    /// the icon.
    /// </summary>
    private int prizeMoney = -1;

    public Image icon;

    void Start()
    {
        textElement = GetComponent<Text>();
        SingletonBehaviour<WalletManager>.Instance.OnPrizeMoneyChanged += OnPrizeMoneyChanged;
    }

    void Destroy()
    {
        SingletonBehaviour<WalletManager>.Instance.OnPrizeMoneyChanged -= OnPrizeMoneyChanged;
    }

    public void OnPrizeMoneyChanged(int newMoney)
	{
        // Equal values take the decrease path, which animates without the icon flip.
        if (newMoney > prizeMoney)
		{
            PrizeMoneyIncrease(prizeMoney, newMoney);
        } else
		{
            PrizeMoneyDecrease(prizeMoney, newMoney);
        }
        prizeMoney = newMoney;
	}

    void PrizeMoneyIncrease(int prevmoney, int newMoney)
    {
        SingletonBehaviour<IxroNix.TweenTGManager>.Instance.StartTween(1.0f, delegate (float f)
        {
            // This check lets a tween that runs on after the text is destroyed skip the update.
            if (textElement != null)
            {
                textElement.text = string.Format("{0:N0}", (int)IxroNix.EasingUtility.Interpolate(prevmoney, newMoney, f, IxroNix.Easing.Mode.OutBounce));
            }  
        }, delegate ()
        {
            SingletonBehaviour<IxroNix.TweenTGManager>.Instance.StartTween(0.5f, delegate (float f)
            {
                if (icon != null)
                {
                    Vector3 scale = icon.transform.localScale;
                    // Interpolating from -1 to 1 and taking the absolute value shrinks the x scale
                    // to 0 and grows it back to 1, which looks like a flip; elastic easing can
                    // overshoot past 1.
                    scale.x = Mathf.Abs(IxroNix.EasingUtility.Interpolate(-1.0f, 1.0f, f, IxroNix.Easing.Mode.OutElastic));
                    icon.transform.localScale = scale;
                }
            });
        });
    }

    void PrizeMoneyDecrease(int prevmoney, int newMoney)
    {
        SingletonBehaviour<IxroNix.TweenTGManager>.Instance.StartTween(1.0f, delegate (float f)
        {
            if (textElement != null)
            {
                textElement.text = string.Format("{0:N0}", (int)IxroNix.EasingUtility.Interpolate(prevmoney, newMoney, f, IxroNix.Easing.Mode.OutBounce));
            }
        });
    }
}
