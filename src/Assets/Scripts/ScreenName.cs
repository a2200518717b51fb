/*
 * Explicit numbers keep each screen's index fixed even if members are reordered.
 */
namespace Tapitalist
{
	// индекс экрана в GameLoader.scenesArray и scenesStack
	public enum ScreenName
	{
		Menu = 0,
		Bank = 1,
		Market = 2,
		Managers = 3,
		Zero = 4,
		Settings = 5,
		TreasureGetModal = 6,
		Bosting = 7,
		Locations = 8,
		HomeLocation = 9,
		EventLocation = 10,
		EventShop = 11,
		Friends = 12,
		GetMoney = 13
	}
}
