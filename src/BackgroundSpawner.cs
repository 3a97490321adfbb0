using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays scenery beside the road along +x from pooled pieces, one piece every 1000 units. Each
/// region uses one prefab for piecesPerRegion pieces, then the next region takes over, wrapping
/// round.
/// </summary>
public class BackgroundSpawner : MonoBehaviour
{
    // GameController's world shift of 5000 lowers the count by 5, so the spacing must stay 1000.
    private const float pieceLength = 1000;

    // One prefab per region; each carries a PooledObject and a trigger collider.
    [SerializeField] private List<GameObject> backgroundPrefabs = new List<GameObject>();
    [SerializeField] private int piecesPerRegion;
    [SerializeField] private int openingPieces;
    // Pools reuse round-robin, so this caps how many pieces of a region are live at once.
    [SerializeField] private int poolSize;

    // The index of the next piece, laid at x = backGroundPositionCount * 1000.
    public int backGroundPositionCount;

    private int region;
    private int regionPieces;

    private void Start()
    {
        for (int i = 0; i < backgroundPrefabs.Count; i++)
        {
            PoolManager.poolManager.CreatePool(backgroundPrefabs[i], poolSize, transform);
        }

        LayOpeningPieces();
    }

    public void BuildNextBackground()
    {
        PoolManager.poolManager.ReuseObject(backgroundPrefabs[region], Vector3.right * (backGroundPositionCount * pieceLength));
        backGroundPositionCount++;
        regionPieces++;

        if (regionPieces >= piecesPerRegion)
        {
            ForceNewRegion();
        }
    }

    public void ForceNewRegion()
    {
        region = (region + 1) % backgroundPrefabs.Count;
        regionPieces = 0;
    }

    public void Restart()
    {
        PooledObject[] pieces = GetComponentsInChildren<PooledObject>();

        foreach (var piece in pieces)
        {
            piece.gameObject.SetActive(false);
        }

        backGroundPositionCount = 0;
        region = 0;
        regionPieces = 0;
        LayOpeningPieces();
    }

    private void LayOpeningPieces()
    {
        for (int i = 0; i < openingPieces; i++)
        {
            BuildNextBackground();
        }
    }
}
