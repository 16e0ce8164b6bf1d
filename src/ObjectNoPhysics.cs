/*
 * Each frame shifts the object along negative x by the tile controller's current speed, unless
 * shouldWalkAgainstTile is set.
 */
using UnityEngine;

/// <summary>
/// 스테이지 진행 방향인 x축 이동을 막는 스크립트
/// </summary>
 
public class ObjectNoPhysics : MonoBehaviour
{
    [SerializeField]
    private bool shouldWalkAgainstTile;

    public bool ShouldWalkAgainstTile
    {
        get
        {
            return shouldWalkAgainstTile;
        }
        set
        {
            shouldWalkAgainstTile = value;
        }
    }

    private void Update()
    {
        if(shouldWalkAgainstTile)
            return;

        // For example, TileResultSpeed 3 and deltaTime 0.02 move the object 0.06 units toward
        // negative x this frame.
        transform.position -= new Vector3(TileController.Instance.TileResultSpeed*Time.deltaTime, 0f, 0f);
    }
}
