/*
 * Collectible card that extends Card's JSON parsing with a parsed type, a display style, and set
 * and origin fields; each optional key only overwrites its field when present, so setName stays
 * "Common" without a Set key.
 */
using System;
using UnityEngine;
using IxroNix;

public class CardCollectible : Card
{
	public CollectibleType type;

	public enum CollectibleCardStyle { none, basicrider, basicbull, allartwork };
	public CollectibleCardStyle style;

	public string country;
	public string region;
	public string stable;
	public int setNumber;
	public string setName = "Common"; // Default to base common

	public override string getType { get { return "CardCollectible"; } }

	
	public override void Populate(JSONObject source)
	{
		base.Populate(source);

		var type = source["Type"].stringValue;
		if (!string.IsNullOrEmpty(type))
		{
			// Enum.Parse matches the Type string against CollectibleType member names and throws
			// for any other name; an empty or null Type leaves type unchanged.
			this.type = (CollectibleType)(int)Enum.Parse(typeof(CollectibleType), type);
		}
		
		// style is reset on every Populate, so only exact BASICRIDER or BASICBULL strings choose a
		// style and any other value leaves none.
		style = CollectibleCardStyle.none;

		if (source.HasField("Style")) {
			string style = source["Style"].stringValue;
		
			if (style == "BASICRIDER") {
				this.style = CollectibleCardStyle.basicrider;
			}
			else if (style == "BASICBULL") {
				this.style = CollectibleCardStyle.basicbull;
			}
		}


		if (source.HasField("Set")) {
			setName = source["Set"].stringValue;
		}

		if (source.HasField("SetNr")) {
			setNumber = (int)source["SetNr"].numericValue;
		}
		if (source.HasField("Country")) {
			country = source["Country"].stringValue;
		}

		if (source.HasField("Region")) {
			region = source["Region"].stringValue;
		}

		if (source.HasField("Stable")) {
			stable = source["Stable"].stringValue;
		}

	}
}
