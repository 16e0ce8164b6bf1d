/*
 * Spawns dropped items through the drop-item spawner instead of a named prefab. Init loads speed
 * modifiers for the drop type once. SetDropItemInfo takes effect only for looting actions, or for
 * BOX drops given a non-empty item name. AskGenerateObjectActor then spawns the named item (or a
 * random one) on the first shot of a burst and random items of the drop type on later shots, and
 * nothing when spawning is disabled.
 */
using UnityEngine;
using Telreto.FxR;

public class ActionAddItemActor : ActionAddActor
{
	[SerializeField]
	private bool forLooting = false;
	[SerializeField]
	private DropItemType dropItemType;
	private string dropItemName = null;

	private bool shouldRandomSpawn = true;
	private bool isSpawnAvail = true;
	
    protected override void Init ()
	{
		if(this.isInited) {
			return;
		}
		this.isInited = true;
		// Modifiers come from the spawner for this drop type and replace any serialized list.
		this.speedModifiers = ObjectController.Instance.DropItemSpawner.SpeedModification(this.dropItemType);
		base.Init();
    }

	public void SetDropItemInfo(bool isAvail, bool randomSpwan, string dropItemName) {
		if(forLooting || (!string.IsNullOrEmpty(dropItemName) && this.dropItemType == DropItemType.BOX)) {
			this.isSpawnAvail = isAvail;
			this.shouldRandomSpawn = randomSpwan;
			this.dropItemName = dropItemName;
		}
	}
	
	protected override ObjectActor AskGenerateObjectActor ()
	{
		if(this.isSpawnAvail) {
			// savedBurstAmount is 0 only during the first Fire of a ProcessApplying, so only that
			// shot can use the named item.
			if(savedBurstAmount == 0) {
				if(this.shouldRandomSpawn) {
					return ObjectController.Instance.DropItemSpawner.SpawnObjectRandom(this.dropItemType);
				}
				return ObjectController.Instance.DropItemSpawner.SpawnObject(this.dropItemName);
			} else {
				return ObjectController.Instance.DropItemSpawner.SpawnObjectRandom(this.dropItemType);
			}
		}
		return null;
	}
}
