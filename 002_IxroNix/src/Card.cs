/*
 * Base card entity that adds a level, an item instance and graphic names to PlayFab entity data;
 * Populate fills them from a JSON source after the base class reads its own fields, and subclasses
 * override getType to report their kind instead of the empty string.
 */
using IxroNix;
using PlayFab.ClientModels;
using PlayFab;

public class Card : PlayFabEntityData
{
	//=============================
	/// Vars
	//=============================

	//== Ingame vars
	public int level;
	public ItemInstance itemInstance;

	public string baseGraphic;
	public string backgroundGraphic;

	public string flavorText;

	//=============================
	/// Funcs
	//=============================
	public override void Populate(JSONObject source)
	{
		base.Populate(source);

		// Level is read without a HasField check, whereas the two graphics are only assigned when
		// their keys exist and otherwise keep any earlier value.
		level = (int)source ["Level"].numericValue;

		//Backgrounds and graphics
		if (source.HasField("BaseGraphic")) {
			baseGraphic = source["BaseGraphic"].stringValue;
		}
		if (source.HasField("BackgroundGraphic")) {
			backgroundGraphic = source["BackgroundGraphic"].stringValue;
		}
	
	}

	//=============================
	/// Utility
	//=============================
	public virtual string getType { get { return ""; } }


}
