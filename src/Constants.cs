/*
	카테고리에 상관없이 전역으로 사용되는 enumeration
*/

// 이동블록의 타입
public enum ChunkType{
	Chasm, Ground
}

/// <summary>
/// Members without explicit values are numbered from zero in declaration order, so PLAY is 0 and is
/// also default(GamePhase).
/// </summary>
public enum GamePhase{
	PLAY,
	STOP,
	GAMEOVER,
	TIMEOVER,
	FINAL,
	TELEPORT
}

public enum IngameTutorialCondition {
	NONE,
	ALL,
	ATTACK,
	JUMP,
	ITEM
}

public enum HUDAnimationType {
	HP,
	COOL
};

// Billboard
public enum BillboardOrientation {
	VIEWPORT_ALIGNED,
	VIEWPORT_ORIENTED
}
public enum BillboardAxis {
	SCREEN_ALIGHNED,
	WORLD_ALIGNED,
	AXIAL_ORIGINAL
}
public enum BillboardAttachPosition {
	FOOT, CENTER, HEAD
}

// Enemy
public enum ObjectFacingDirection {
	LEFT, RIGHT
}
/// <summary>
/// NONE is declared first, so it is value 0 and the value of any AdjustStatType field left unset.
/// </summary>
public enum AdjustStatType {
	NONE, SCORE, STOP_COMBO, COMBO, GOLDS, TIME, SCORE_HP
}
public enum EndReason {
	UNKNOWN, TIME_OVER, USER_END, DIE_ALL, DIE_FALL
}
/// <summary>
/// Values follow declaration order from NOTHING at 0, so inserting a member mid-list renumbers
/// every later one, up to EXPLOSION; any stored integer value would then name a different member.
/// </summary>
public enum EventTypeForAction {
	NOTHING, BORNING, ALWAYS, ATTACKING, ATTACKED,
	JUMPING, DOUBLEJUMPING, LANDING,
	OTHER_ENTERING, OTHER_STAYING, OTHER_EXITING,
	BERSERK_START, DYING_ATTACKED, DYING_BARRIER, DYING_WALL, DYING_FALL, DYING_ANYWAY,
	IDLE, RUNNING, FLOATING, BERSERK_END, MAGNET_START, MAGNET_END,
	ATTACKED_CRITICAL, RESURRECT, NEED_BUOYANCY, WILL_BE_DESPAWNED, TIME_OVER,
	EAT_TIME_ITEM, EAT_RESURRECT_ITEM,
	ATTACK_RAISE_START, ATTACK_RAISE_END, COOL_TIME_DECREASE_START, COOL_TIME_DECREASE_END,
	SHIELD_START, SHIELD_END, SHIELD_BREAK, RUBY_PLUS_START, RUBY_PLUS_END,
	LIGHTNING, CHANGED_POSITION,
	EXPLOSION
}
public enum EventTargetRelativePosition {
	DONTCARE,
	ON_GROUND,
	NOT_ON_GROUND,
	NOT_RISING,
	RISING,
	BELOW_THAN_OWNER,
	UPPER_THAN_OWNER,
	SAME_AS_OWNER
}

// item
public enum ItemToAdd {
	/// <summary>
	/// RUBY_1 is value 0, so an unset ItemToAdd reads as RUBY_1, because this list has no NONE
	/// member.
	/// </summary>
	RUBY_1,
	RUBY_5,
	RUBY_10,
	TIME,
	BERSERK,
	MAGNET,
	RESURRECT,
	ATTACK_RAISE,
	COOLTIME_DECREASE,
	LIGHTNING,
	CHANGED_POSITION,
	INVISIBLE
}

// Hole Tile type
public enum TileType {
	LEFT, RIGHT, MIDDLE, CHASM
}
