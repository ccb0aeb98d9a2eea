using UnityEngine;
using UnityEngine.UI;

// updates text/graphic objects to pulse between two colors using absolute color values
// does not use the tint capabilites/modulation that Unity UI uses by default. If needed, use ColorPulserTinted
public class ColorPulser : MonoBehaviour
{
    [SerializeField]
    private Color colorA;

    [SerializeField]
    private Color colorB;

    [SerializeField]
    private float cycleTime;

    [SerializeField]
    private float timeOffset;

    [SerializeField]
    private Text[] texts;

    [SerializeField]
    private Graphic[] graphics;

    // internal values
    private float time = 0f;
    private float _sin;
    private Color _resultColor;
    public void Start()
    {
        // reset
        time = 0f;
    }

    public void Update()
    {
        // The sine is mapped from -1..1 to 0..1 for Lerp; one full cycle takes 2π times cycleTime
        // seconds, and zero cycleTime gives infinity.
        _sin = Mathf.Sin((time + timeOffset) * (1f / cycleTime)) * 0.5f + 0.5f;

        _resultColor = Color.Lerp(colorA, colorB, _sin);
        
        for (int i = 0; i < texts.Length; i++)
        {
            texts[i].color = _resultColor;
        }

        for (int i = 0; i < graphics.Length; i++)
        {
            graphics[i].color = _resultColor;
        }

        // Time grows after the colour is set, so the first frame uses timeOffset alone.
        time += Time.deltaTime;
    }
}
