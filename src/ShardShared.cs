//Utility functions don't have to go here, they can go in their own classes in this namespace
namespace CoreUtil
{
	public static class ShardShared
	{
		public enum MobileMovementType
		{
			RunToLocationBlockClientInput,
			RunToLocation,
			PushToLocation
		};
		
		public enum MobileFrozenState
		{
			/// <summary>
			/// None is 0, the default value.
			/// </summary>
			None = 0,
			MoveFrozen,
			MoveAndTurnFrozen
		}
		
		/// <summary>
		/// Not readonly, unlike the file extensions, so it can be changed at runtime.
		/// </summary>
		public static float c_DefaultMoveSpeedFeetPerSecond = 4.0f;
		public static readonly string c_worldStateFileExt = ".db";
		public static readonly string c_worldStateSaveExt = ".db.save";
	}
}
