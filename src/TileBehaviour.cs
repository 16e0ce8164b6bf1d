/*
 * Drives one ground tile: it moves the tile left each step, owns its TileVisual child and picks a
 * left, right or middle mesh for it. SetVisualization destroys any earlier visual, parents the new
 * one at the tile's origin, registers the tile with TileController.SetTile and then applies the
 * mesh. Die flags the tile as dying and asks TileController to remove it, and OnSpawned or
 * OnDespawned clear the flag again. The ground and deco setters store their index even when no
 * visual is attached.
 */
using UnityEngine;

public class TileBehaviour : MonoBehaviour
{
    [SerializeField]
    private int groundIndex;
    /// <summary>
    /// Unlike groundIndex this is not serialized, so it is set only from code.
    /// </summary>
    private int decoIndex;

    /// <summary>
    /// True from Die until the next OnSpawned or OnDespawned message.
    /// </summary>
    private bool isDying;

    [SerializeField]
    private bool isChasm;

    [SerializeField]
    private bool isLeft;

    [SerializeField]
    private bool isRight;

    [SerializeField]
    private Mesh leftMesh;

    [SerializeField]
    private Mesh rightMesh;

    [SerializeField]
    private Mesh middleMesh;

    public int GroundIndex
    {
        get
        {
            return groundIndex;
        }

        set
        {
            groundIndex = value;
        }
    }

    public int DecoIndex
    {
        get
        {
            return decoIndex;
        }

        set
        {
            decoIndex = value;
        }
    }

    public bool IsDying
    {
        get
        {
            return isDying;
        }
    }

    public bool IsChasm
    {
        get
        {
            return isChasm;
        }

        set
        {
            isChasm = value;
        }
    }

    public bool IsLeft
    {
        get
        {
            return isLeft;
        }

        set
        {
            isLeft = value;
        }
    }

    public bool IsRight
    {
        get
        {
            return isRight;
        }

        set
        {
            isRight = value;
        }
    }

    [SerializeField]
    private TileVisual visualization;

    public TileVisual Visualization
    {
        get
        {
            return visualization;
        }
    }

    public void RemoveVisualization()
    {
        if (visualization != null)
        {
            // DestroyImmediate removes the old visual at once, so it is gone before a replacement
            // is parented in the same frame.
            DestroyImmediate(visualization.gameObject);
            visualization = null;
        }
    }

    public void SetVisualization(TileVisual visualization)
    {
        this.SetVisualization(visualization, -1);
    }

    public void SetVisualization(TileVisual visualization, int decoOverride)
    {
        // The old visual is removed before the new reference is stored, so the new one is never
        // destroyed. SetTile runs before ApplyMesh.
        RemoveVisualization();
        this.visualization = visualization;
        visualization.transform.parent = transform;
        visualization.transform.localPosition = new Vector3(0, 0, 0);
        visualization.transform.localScale = new Vector3(1, 1, 1);
        // eulerAngles is a world rotation, so the visual ends up unrotated in world space whatever
        // the tile's own rotation.
        visualization.transform.eulerAngles = new Vector3(0, 0, 0);
        TileController.Instance.SetTile(this, decoOverride);
        ApplyMesh();
    }

    private void OnSpawned()
    {
        this.isDying = false;
    }

    private void OnDespawned()
    {
        this.isDying = false;
    }

    public void Die()
    {
        // The flag is set before RemoveTile, so anything that call reaches sees IsDying as true.
        this.isDying = true;
        TileController.Instance.RemoveTile(this);
    }

    private bool isInited;

    private void Init()
    {
        if (isInited)
        {
            return;
        }

        isInited = true;
    }

    public void ProcessMove(float sharedDelta)
    {
        // For example, a TileResultSpeed of 5 and a sharedDelta of 0.02 move the tile 0.1 units
        // left along world x.
        float delta = TileController.Instance.TileResultSpeed * sharedDelta;
        transform.position -= new Vector3(delta, 0, 0);
    }

    public void SetGroundSprite(int index)
    {
        // The index is stored even without a visual, but it only reaches the top sprite when a
        // visual is present.
        groundIndex = index;

        if (visualization != null)
        {
            visualization.top.spriteId = groundIndex;
        }
    }

    public void SetDeco(int index)
    {
        decoIndex = index;

        if (visualization != null)
        {
            visualization.deco1.spriteId = decoIndex;
        }
    }

    public void ShowDeco(bool showeCoverDeco)
    {
        Init();

        if (visualization != null)
        {
            // The local y scale is 4 divided by the tile's y scale. For example, a tile y scale of
            // 2 gives 2 here, so the product is 4 when the parents in between have unit scale.
            visualization.deco1.transform.parent.transform.localScale = new Vector3(1, 4F / transform.localScale.y, 0.5F);
            visualization.deco2.transform.parent.transform.localScale = new Vector3(1, 4F / transform.localScale.y, 0.5F);

            visualization.deco1.transform.gameObject.SetActive(true);
            // deco1 is always shown, and deco2 is shown only when showeCoverDeco is true.
            visualization.deco2.transform.gameObject.SetActive(showeCoverDeco);
        }
    }

    public void HideDeco()
    {
        if (visualization != null)
        {
            visualization.deco1.transform.gameObject.SetActive(false);
            visualization.deco2.transform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Order matters here: a chasm tile gets the middle mesh even when it is also flagged left or
    /// right, and left is checked before right.
    /// </summary>
    public void ApplyMesh()
    {
        if (isChasm)
        {
            ApplyMiddleMesh();
        }
        else if (isLeft)
        {
            ApplyLeftMesh();
        }
        else if (isRight)
        {
            ApplyRightMesh();
        }
        else
        {
            ApplyMiddleMesh();
        }
    }

    private void ApplyLeftMesh()
    {
        if (visualization != null)
        {
            visualization.SetMesh(leftMesh);
        }
    }

    private void ApplyRightMesh()
    {
        if (visualization != null)
        {
            visualization.SetMesh(rightMesh);
        }
    }

    private void ApplyMiddleMesh()
    {
        if (visualization != null)
        {
            visualization.SetMesh(middleMesh);
        }
    }
}
