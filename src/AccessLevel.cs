/*
 * Access tiers ranked 0 to 4, tagged as a Lua enum named AccessLevel.
 */
using CoreUtil.LuaCustomAttributes;

namespace CoreUtil 
{
	[LuaEnum(Name = "AccessLevel")]
	public enum AccessLevel
	{
		None = 0,
		Mortal = 1,
		Immortal = 2,
		DemiGod = 3,
		God = 4
	}
}
