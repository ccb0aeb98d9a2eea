using System;

/// <summary>
/// Specifies the IDs for all defined achievements.
/// </summary>
/// <remarks>
/// Updating this file may break association between local device progress data and server progress data,
/// so make sure that these IDs stay the same as in the actual PlayFab catalog.
/// </remarks>
public class AchievementDefinitions {

	/// <summary>
	/// An attribute that defines to which group a particular achievement belongs to.
	/// To be used on its associated achievement ID field, with the group name as its parameter.
	/// </summary>
	/// <remarks>
	/// This needs to be consistent with the full achievement set as defined on PlayFab too.
	/// </remarks>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class GroupAttribute : Attribute {
		public string group;
		/// <summary>
		/// The group name must equal the Group value in the achievement's catalog CustomData,
		/// because AchievementsManager groups by that value.
		/// </summary>
		public GroupAttribute(string group) {
			this.group = group;
		}
	}

	/// <summary>
	/// Names of the achievement groups.
	/// </summary>
	public class Groups {
		/// <summary>
		/// Each value equals its field name and is repeated as a literal in the Group attributes
		/// below. Attribute arguments must be compile-time constants, and a static readonly field
		/// is not one, so the two copies have to be kept equal by hand.
		/// </summary>
		public static readonly string ride = "ride";
		public static readonly string booster = "booster";
		/// <summary>
		/// ReportProgress matches the passed string against both achievement IDs and group names.
		/// Passing "campaign" therefore updates every campaign achievement, and a group name equal
		/// to an achievement ID would update both.
		/// </summary>
		public static readonly string campaign = "campaign";
		public static readonly string consumable = "consumable";
		/// <summary>
		/// Reporting to one of these per-bull names advances only that bull's group, never the
		/// global ride group.
		/// </summary>
		public static readonly string ride_TimeBomb = "ride_TimeBomb";
		public static readonly string ride_WhoDey = "ride_WhoDey";
		public static readonly string ride_BeaverCreekBeau = "ride_BeaverCreekBeau";
		public static readonly string ride_MagicTrain = "ride_MagicTrain";
		public static readonly string ride_RedRover = "ride_RedRover";
		public static readonly string ride_Crossfire = "ride_Crossfire";
		public static readonly string ride_PearlHarbor = "ride_PearlHarbor";
		public static readonly string ride_Bruiser = "ride_Bruiser";
		public static readonly string ride_LongJohn = "ride_LongJohn";
		public static readonly string ride_AirTime = "ride_AirTime";
	}

	/// <summary>
	/// Achievements that are not part of any group.
	/// </summary>
	public static readonly string
		connected_facebook = "connected_facebook";

	/// <summary>
	/// Achievements that are part of the global ride count progression group.
	/// </summary>
	[Group("ride")] public static readonly string ride_1 = "ride_1";
	/// <summary>
	/// The numeric suffix is only part of the ID. The count needed to clear comes from the catalog
	/// Incremental field, and the order within the group comes from its Order field.
	/// </summary>
	[Group("ride")] public static readonly string ride_10 = "ride_10";
	[Group("ride")] public static readonly string ride_50 = "ride_50";
	[Group("ride")] public static readonly string ride_100 = "ride_100";
	[Group("ride")] public static readonly string ride_500 = "ride_500";

	/// <summary>
	/// Achievements that are part of the booster pack progression group.
	/// </summary>
	[Group("booster")] public static readonly string booster_1 = "booster_1";
	[Group("booster")] public static readonly string booster_10 = "booster_10";
	[Group("booster")] public static readonly string booster_100 = "booster_100";

	/// <summary>
	/// Achievements that are part of the campaign progression group.
	/// </summary>
	[Group("campaign")] public static readonly string campaign_first = "campaign_first";
	[Group("campaign")] public static readonly string campaign_all = "campaign_all";

	/// <summary>
	/// Achievements that are part of the consumable usage progression group.
	/// </summary>
	[Group("consumable")] public static readonly string consumable_1 = "consumable_1";
	[Group("consumable")] public static readonly string consumable_100 = "consumable_100";
	[Group("consumable")] public static readonly string consumable_1000 = "consumable_1000";

	/// <summary>
	/// Achievements that are part of the individual bull ride count group.
	/// </summary>
	[Group("ride_TimeBomb")] public static readonly string timebomb_1 = "timebomb_1";
	[Group("ride_TimeBomb")] public static readonly string timebomb_10 = "timebomb_10";
	[Group("ride_TimeBomb")] public static readonly string timebomb_100 = "timebomb_100";

	[Group("ride_WhoDey")] public static readonly string whodey_1 = "whodey_1";
	[Group("ride_WhoDey")] public static readonly string whodey_10 = "whodey_10";
	[Group("ride_WhoDey")] public static readonly string whodey_100 = "whodey_100";

	[Group("ride_BeaverCreekBeau")] public static readonly string beavercreekbeau_1 = "beavercreekbeau_1";
	[Group("ride_BeaverCreekBeau")] public static readonly string beavercreekbeau_10 = "beavercreekbeau_10";
	[Group("ride_BeaverCreekBeau")] public static readonly string beavercreekbeau_100 = "beavercreekbeau_100";

	[Group("ride_MagicTrain")] public static readonly string magictrain_1 = "magictrain_1";
	[Group("ride_MagicTrain")] public static readonly string magictrain_10 = "magictrain_10";
	[Group("ride_MagicTrain")] public static readonly string magictrain_100 = "magictrain_100";

	[Group("ride_RedRover")] public static readonly string redrover_1 = "redrover_1";
	[Group("ride_RedRover")] public static readonly string redrover_10 = "redrover_10";
	[Group("ride_RedRover")] public static readonly string redrover_100 = "redrover_100";

	[Group("ride_Crossfire")] public static readonly string crossfire_1 = "crossfire_1";
	[Group("ride_Crossfire")] public static readonly string crossfire_10 = "crossfire_10";
	[Group("ride_Crossfire")] public static readonly string crossfire_100 = "crossfire_100";

	[Group("ride_PearlHarbor")] public static readonly string pearlharbor_1 = "pearlharbor_1";
	[Group("ride_PearlHarbor")] public static readonly string pearlharbor_10 = "pearlharbor_10";
	[Group("ride_PearlHarbor")] public static readonly string pearlharbor_100 = "pearlharbor_100";

	[Group("ride_Bruiser")] public static readonly string bruiser_1 = "bruiser_1";
	[Group("ride_Bruiser")] public static readonly string bruiser_10 = "bruiser_10";
	[Group("ride_Bruiser")] public static readonly string bruiser_100 = "bruiser_100";

	[Group("ride_LongJohn")] public static readonly string longjohn_1 = "longjohn_1";
	[Group("ride_LongJohn")] public static readonly string longjohn_10 = "longjohn_10";
	[Group("ride_LongJohn")] public static readonly string longjohn_100 = "longjohn_100";

	[Group("ride_AirTime")] public static readonly string airtime_1 = "airtime_1";
	[Group("ride_AirTime")] public static readonly string airtime_10 = "airtime_10";
	[Group("ride_AirTime")] public static readonly string airtime_100 = "airtime_100";

	/// <summary>
	/// Achievements that are part of a card set.
	/// </summary>
	public static readonly string
		cardset_brandofhonor = "cardset_brandofhonor",
		cardset_jaredallen = "cardset_jaredallen",
		cardset_ringofhonor = "cardset_ringofhonor";

	/// <summary>
	/// Achievements that are part of special collections.
	/// </summary>
	public static readonly string
		prizemoney_1000000 = "prizemoney_1000000",
		buckles_all = "buckles_all";

}
