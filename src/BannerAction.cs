/// <summary>
/// What a banner or an achievement link does, as the server sends it (ApiBannerData.type_id,
/// achievement location_type). Values start at 1, so 0 means no action and
/// AppManager.BannerActionHandle returns false for it.
/// </summary>
public enum BannerAction
{
	Scene = 1,		// GNBLayerMode name, optionally followed by "/arg"
	Notice = 2,		// notice id for the notice web view
	Popup = 3,		// popup prefab name
	Http = 4,		// url opened outside the game
	UIButton = 5,	// ButtonEvent name
}
