/*
 * Supplies a list's cell size, its item count and the Transform for each index.
 */
using UnityEngine;

public interface UIListLazyDataSource {
	Vector3 GetCellSize ();
	int GetListItemCount ();
	Transform GetListItem (int idx, Transform recycle);
}
